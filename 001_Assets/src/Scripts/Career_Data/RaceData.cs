/*
 * Exposes a race scene's finish camera, checkpoints and starting grid by finding named children of
 * this object's transform. Initialize chooses which checkpoint and position containers the other
 * members read. For the two Indianapolis layouts it also turns on the matching fences,
 * path-finding and checkpoint objects. It therefore has to run before Checkpoints or the
 * starting-position methods are used.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaceData : MonoBehaviour
{
    /// <summary>
    /// Null when no child is named FinishCamera.
    /// </summary>
    public Camera FinishCamera
    {
        get
        {
            var camera = this.transform.FindChild("FinishCamera");
            if (camera == null)
            {
                return null;
            }
            return camera.GetComponent<Camera>();
        }
    }

	/// <summary>
	/// Builds a new array on each read, in the container's child order.
	/// </summary>
	public GameObject[] Checkpoints
	{
		get
		{
            var items = new List<GameObject>();
            var children = this.transform.FindChild(checkpoints);
            for (int i = 0; i < children.childCount; ++i)
			{
				items.Add(children.GetChild(i).gameObject);
			}
			return items.ToArray();
		}
	}

    /// <summary>
    /// Returns null for an index at or past the number of positions.
    /// </summary>
    public Transform GetStartingPosition(int i)
    {
        if (i < this.StartingPositionsCount())
        {
            return this.transform.FindChild(positions).GetChild(i);
        }
        return null;
    }

    public int StartingPositionsCount()
    {
        return this.transform.FindChild(positions).childCount;
    }

    private string checkpoints;
    private string positions;

    public void Initialize(RaceTrack track)
    {
        {
            switch (track)
            {
                case RaceTrack.INDIANAPOLIS_GRAND_PRIX:
                    {
                        this.transform.FindChild("MainFences_MainTrack").gameObject.SetActive(true);
						this.transform.FindChild("MainTrackPathFinding").gameObject.SetActive(true);
						
                        checkpoints = "Checkpoints_Main";
                        this.transform.FindChild(this.checkpoints).gameObject.SetActive(true);
                        positions = "Positions";
                        break;
                    }
                case RaceTrack.INDIANAPOLIS_OVAL:
                    {
                        this.transform.FindChild("MainFences_OvalTrack").gameObject.SetActive(true);
						this.transform.FindChild("OvalTrackPathFinding").gameObject.SetActive(true);
						
                        checkpoints = "Checkpoints_Oval";
                        this.transform.FindChild(this.checkpoints).gameObject.SetActive(true);
                        positions = "Positions";
                        break;
                    }
                // Other tracks keep their scene objects as they are and use the default container
                // names.
                default:
                    {
                        checkpoints = "Checkpoints";
                        positions = "Positions";
                        break;
                    }
            }
        }
    }
}
