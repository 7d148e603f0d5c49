/*
 * ScriptableObject asset describing one block of enemies: tempo, length, difficulty, a layer
 * label, and a list of Nodes giving each enemy's type, time, height, drop flags and fade-in.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockData : ScriptableObject
{
    public bool m_warning;
    public float m_bpm = 150.0f;
    public float m_totalTime = 10.0f;
    public float m_difficulty = 1.0f;
    public string m_layer = "1";
    [System.Serializable]
    public class Node
    {
        public int enemyType;
        public float time;
        public float y;
        public int dropItemFlag;
        public float fadeInTime;
        public int fadeInType;

        /// <summary>
        /// Copies each field; all are value types, so later edits to the copy leave other
        /// untouched.
        /// </summary>
        public Node(Node other)
        {
            enemyType = other.enemyType;
            time = other.time;
            y = other.y;
            dropItemFlag = other.dropItemFlag;
            fadeInTime = other.fadeInTime;
            fadeInType = other.fadeInType;
        }

        public Node()
        { }
    }

    public List<Node> m_enemyInfoList = new List<Node>();
}
