/*
 * Unity asset that stores a serializable list of block entries. Each entry pairs a time and a
 * difficulty with a name string and a layer string, editable in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndexFile : ScriptableObject {

	[System.Serializable]
	public class BlockIndexData{
		public float time;
		public float difficulty;
		public string name;
		public string layer;

		public BlockIndexData(float time, float difficulty, string name, string layer){
			this.time = time;
			this.difficulty = difficulty;
			this.name = name;
			this.layer = layer;
		}
	}

	public List<BlockIndexData> lists = new List<BlockIndexData>();

}
