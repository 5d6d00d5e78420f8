/*
 * Stores a vehicle's recorded path as a first-in, first-out queue of transform snapshots.
 * SaveTransform appends the world position, the Euler rotation and the local scale. LoadTransform
 * removes the oldest snapshot and applies it to another object, and does nothing when the queue is
 * empty. UpdateRate is taken from the physics step at construction.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleGhostData
{
    public class VehicleTransform
    {
        public VehicleTransform()
        {
            this.BodyPosition = Vector3.zero;
            this.BodyRotation = Vector3.zero;
            this.BodyScale = Vector3.one;
        }

        public Vector3 BodyPosition { get; set; }

        public Vector3 BodyRotation { get; set; }

        public Vector3 BodyScale { get; set; }
    }

    public float UpdateRate;

    public Queue<VehicleTransform> VehicleTransforms;

    public VehicleGhostData()
    {
        UpdateRate = Time.fixedDeltaTime;
        VehicleTransforms = new Queue<VehicleTransform>();
    }

    public void SaveTransform(GameObject vehicle)
    {
        if (VehicleTransforms != null)
        {
            VehicleTransform vt = new VehicleTransform();
            vt.BodyPosition = vehicle.transform.position;
            vt.BodyRotation = vehicle.transform.rotation.eulerAngles;
            vt.BodyScale = vehicle.transform.localScale;

            VehicleTransforms.Enqueue(vt);
        }
    }

    public void LoadTransform(GameObject vehicle)
    {
        if (VehicleTransforms.Count > 0)
        {
            VehicleTransform vt = VehicleTransforms.Dequeue();
            vehicle.transform.position = vt.BodyPosition;
            // The rotation is stored as Euler angles and rebuilt into a quaternion here.
            vehicle.transform.rotation = Quaternion.Euler(vt.BodyRotation);
            vehicle.transform.localScale = vt.BodyScale;
        }
    }
}
