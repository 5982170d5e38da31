/*
 * Static values shared across scenes: the selected character, coins, per-character distances,
 * unlock flags (1 = unlocked) and menu, music and ad flags.
 */
using UnityEngine;

public class GlobalData 
{
    public static int currentPlayer;
    public static int Coin = 0;
    public static float[] Distance = new float[2];
    public static float[] BestDistance = new float[2];
    public static int[] PlayerSkin = new int[2] { 1, 0 };
    public static bool FirstStart = false;
    public static bool Music = true;
    public static int countAds = 1;
}
