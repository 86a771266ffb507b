/*
 * Keeps a car's raw acceleration, top speed and handling and converts them into the scaled values
 * the movement code uses. SetColor recolors the meshes whose names start with "Body" under the
 * child named "Car".
 */
using System;
using UnityEngine;

public class Car : MonoBehaviour {
        public float acceleration; 
        public float topSpeed;
        public float handling;
        public string id = string.Empty;

        public float GetRealAcceleration()
        {
                return acceleration*0.002f;
        }
        
        public float GetRealTopSpeed()
        {
                // A car with PlayerControl gets topSpeed*0.22+1 and any other car gets
                // topSpeed*0.25. For example, a topSpeed of 100 gives 23 for one with
                // PlayerControl and 25 for any other.
                if(GetComponent("PlayerControl") as PlayerControl != null)
                {
						return (topSpeed*0.22f)+1f;
                }
                return topSpeed * 0.25f;
        }

        public float GetRealHandling()
        {
                return handling * 0.5f;
        }

        public void SetColor(Color color)
        {
                foreach (Transform obj in transform.FindChild("Car"))
                {
                        if (obj.name.StartsWith("Body"))
                        {
                                obj.GetComponent<MeshRenderer>().material.color = color;
                        }
                }
        }
}
