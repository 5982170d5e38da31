/*
 * Builds a chain of ground pieces ahead of the tagged player and destroys objects left more than
 * 25 units behind, skipping everything while the game manager reports a pause.
 */
using UnityEngine.UI;
using UnityEngine;

public class Generator : MonoBehaviour {

	public GameObject newGround;

	SpriteRenderer _sRenderer;

	Transform Player;
	float _widthSprite;
	float dist;
	GameManager gm;



	public bool active = true;

	// Use this for initialization
	void Start () {
		  Init();
	}
  
  // Update is called once per frame
  void Update () {
  	Generate();
  }

  void Init(){

  	Player = GameObject.FindGameObjectWithTag("Player").transform;
  	gm = FindObjectOfType<GameManager>();

 	_sRenderer = GetComponent<SpriteRenderer>();
  	// Used as the x offset so that each new piece starts where this one ends.
  	_widthSprite = _sRenderer.sprite.bounds.size.x;

  }

  void Generate(){

  	if(gm.Pause) return; 

  	dist = Vector2.Distance(Player.position, transform.position);
  	
  	if(name == "ground"){
		if(dist < 15f && active){
	  		GameObject a = Instantiate(newGround, new Vector2(transform.position.x + _widthSprite, transform.position.y), Quaternion.identity); 
	  		a.name = "ground";
	  		// Cleared so each piece spawns only one successor; the same flag is what later allows
	  		// it to be destroyed.
	  		active = false;
	  	}else{
	  		if(dist > 25 &&  active==false) Destroy(gameObject);
	  	}	  
  	}else{
  		DestroyObj();
  	}

  	if(name == "Coin" && active==false){
  		transform.position = Vector2.Lerp(transform.position, new Vector2(Player.position.x, 3.3f), Time.deltaTime * 5f);
  		// Alpha falls by 2 per second, so an opaque coin vanishes after about half a second;
  		// colour is forced to white.
  		GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f, GetComponent<SpriteRenderer>().color.a - Time.deltaTime* 2f);
  	}
	
  }

  void DestroyObj(){
  	if(dist > 25) Destroy(gameObject);
  }
}
