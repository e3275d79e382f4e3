/*
 * Data for one camera move: start and end 2D positions, duration, completion callback and an ID.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools {
    public class CameraActionModel {
        public Vector2 CameraStartPosition { get; set; }
        public Vector2 CameraEndPosition { get; set; }
        public float CameraMoveDuration { get; set; }
        public Action OnFinish { get; set; }
        public int ID {get; set;}
    }
}
