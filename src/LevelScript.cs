/*
 * Empty component; Start does nothing, so attaching it adds no behaviour.
 */
using UnityEngine;

public class LevelScript : MonoBehaviour {


	void Start () {
	
	}
}
