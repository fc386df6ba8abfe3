/*
 * Plain serializable animation data: a group holds sequences, each sequence holds frames and a
 * play speed, and each frame holds min and max corners plus a list of typed points. There is no
 * behaviour here.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GarviRio.Animation
{
    [System.Serializable]
    public class DataPoint
    {
        public Vector2 position;
        public DataType dataType;

        public enum DataType
        {
            Centre,
            Action,
            Grab
        }
    }

    [System.Serializable]
    public class Frame
    {
        public Vector2 frameMin;
        public Vector2 frameMax;
        public List<DataPoint> dataPoints;
    }

    [System.Serializable]
    public class Sequence
    {
        public Texture2D defaultTexture;
        public float playSpeed;
        public List<Frame> frames;
    }

    [System.Serializable]
    public class Group
    {
        public Texture2D defaultTexture;
        public List<Sequence> sequences;
    }
}
