using UnityEngine;

public class PlayerBody : MonoBehaviour 
{
	public bool trickOnly = false;
	
	private Rider rider;
	// Use this for initialization
	void Start () 
	{
		rider = GameObject.FindGameObjectWithTag( "Rider" ).GetComponent<Rider>();
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	/// <summary>
	/// Every trigger contact is forwarded, whatever the other collider is.
	/// </summary>
	void OnTriggerEnter( Collider other ) {
		if ( !rider ) {
			return;
		}
		
		rider.OnBodyCollide( trickOnly );
	}
}
