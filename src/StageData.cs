/*
 * Unity asset that describes a stage: its music, layer names, scroll velocity, a list of timed
 * level ranges and weighted background entries. randomBackground draws a background index by
 * weight, excluding the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StageData : ScriptableObject {

    [Serializable]
	public class Node{
		public float time;
        public float maxLv;
        public float minLv;
		
        /// <summary>
        /// Takes min before max; the parameterless constructor gives time 0 and a range of 0 to 1.
        /// </summary>
        public Node(float time, float min, float max)
        {
			this.time = time;
            this.maxLv = max;
            this.minLv = min;
		}

        public Node()
        {
            this.time = 0;
            this.maxLv = 1;
            this.minLv = 0;
        }

        public Node(Node node)
        {
            time = node.time;
            maxLv = node.maxLv;
            minLv = node.minLv;
        }
	}

    [Serializable]
    public class BackgroundData
    {
        public float time;
        public float probability;

        public BackgroundData(BackgroundData data)
        {
            time = data.time;
            probability = data.probability;
        }
    }

	public AudioClip music;

    public string[] layers;

	public float velocity = 5f;

    public List<Node> lists = new List<Node>();

    public List<BackgroundData> backgroundData = new List<BackgroundData>();

    public int randomBackground(int cur)
    {
        int result = 0;
        int length = backgroundData.Count;
        // Entries are copied before the current weight is zeroed, so the asset's own probabilities
        // stay unchanged.
        var data = new List<BackgroundData>(backgroundData);
        for (int i = 0; i < length; i++)
        {
            data[i] = new BackgroundData(backgroundData[i]);
        }
        data[cur].probability = 0;
        float sum = 0;
        for (int i = 0; i < length; i++)
        {
            sum += data[i].probability;
        }
        // Subtracts each weight from the roll until the roll falls inside one. Example: weights 1,
        // 0, 3 with cur 1 give a sum of 4; a roll of 2.5 passes index 0 and lands on index 2.
        var random = UnityEngine.Random.Range(0, sum);
        for (int i = 0; i < length; i++)
        {
            if (random < data[i].probability)
            {
                result = i;
                break;
            }
            else
            {
                random -= data[i].probability;
            }
        }
        // Stays 0 if the loop never selects an entry.
        return result;
    }
}
