using UnityEngine;

public class SimpleMover : MonoBehaviour {

	//------------------------------------------------------------------
	// 	I N S P E C T O R
	//------------------------------------------------------------------

	public float moveSpeed;
	public bool  isMovingRight;

	public float maxY;
	public float minY;
	public float spawnX;

	//------------------------------------------------------------------
	// 	E V E N T S
	//------------------------------------------------------------------

	protected virtual void Update(){

		// Horizontal drift only; scaling by deltaTime makes moveSpeed world units per second.
		if(isMovingRight){
			transform.position += new Vector3(moveSpeed * Time.deltaTime,0f);
		}
		else{
			transform.position -= new Vector3(moveSpeed * Time.deltaTime,0f);
		}

	}

	protected virtual void OnTriggerEnter2D(Collider2D collision){

		// Only a trigger on the CloudDestroy layer wraps the object back to the spawn edge.
		if(collision.gameObject.layer == LayerMask.NameToLayer("CloudDestroy")){
			ResetPosition();
		}

	}

	//------------------------------------------------------------------
	// 	F U N C T I O N S
	//------------------------------------------------------------------

	protected virtual void ResetPosition(){

		// Respawns on the side opposite its travel, e.g. spawnX 12 moving right restarts at x -12,
		// with random height between minY and maxY.
		if(isMovingRight){
			transform.position = new Vector3(-spawnX,Random.Range(minY,maxY),0f);
		}
		else{
			transform.position = new Vector3(spawnX,Random.Range(minY,maxY),0f);
		}

	}
}
