/*
 * Stores a flag that makes PoolManager alternate spawns here between two positions.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
		public bool isFirst;
		
		void Start ()
		{
			isFirst = false;
		}
	
}
