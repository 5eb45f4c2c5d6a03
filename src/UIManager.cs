/*
 * Shows raycast results for the weapon script. A list of Text labels holds one hit's details by
 * fixed index, a multi-line console collects the names of hit objects, and separate labels show
 * the closest bone and the multi-threading state. Single-hit printing overwrites the console,
 * while ResetHitsList followed by repeated UpdateHitList calls builds it line by line for
 * multi-ray shots. Missing entries in the label list are skipped, but closestBone,
 * multiHitsConsole and mt_State are used without checks, so they must be assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

    /// <summary>
    /// Order matters because every method writes by index (0 to 10); a shorter list or null slots
    /// simply leave those fields out.
    /// </summary>
    public List<Text> labels = new List<Text>();
    public Text closestBone;
	public Text multiHitsConsole;
	public Text ui_deltaTime;
    public Text mt_State;

    /// <summary>
    /// Shows the multi-threading state at startup, before any key press toggles it.
    /// </summary>
    void Start()
    {
        this.PrintMT();
    }	

    /// <summary>
    /// Resets only the detail labels and the bone text; the hit-list console is left as it is.
    /// </summary>
    public void ResetConsole()
    {
        // label0 = Name
        if (labels.Count > 0 && labels[0])
        {
            labels[0].text = "---";
        }
        // label1 = Object's Type
        if (labels.Count > 1 && labels[1])
        {
            labels[1].text = "---";
        }
        // label2 = Shape Type
        if (labels.Count > 2 && labels[2])
        {
            labels[2].text = "---";
        }
        // label3 = Surface Point
        if (labels.Count > 3 && labels[3])
        {
            labels[3].text = "---";
        }
        // label4 = Surface Normal
        if (labels.Count > 4 && labels[4])
        {
            labels[4].text = "---";
        }
        // label5 = Hit Distance
        if (labels.Count > 5 && labels[5])
        {
            labels[5].text = "---";
        }
        // label6 = Barycentric Coordinate
        if (labels.Count > 6 && labels[6])
        {
            labels[6].text = "---";
        }
        // label7 = Texture Coordinates
        if (labels.Count > 7 && labels[7])
        {
            labels[7].text = "---";
        }
        // label8 = Tiangle Index
        if (labels.Count > 8 && labels[8])
        {
            labels[8].text = "---";
        }
        // label9 = Object Type
        if (labels.Count > 9 && labels[9])
        {
            labels[9].text = "---";
        }
        // label10 = Tag
        if (labels.Count > 10 && labels[10])
        {
            labels[10].text = "---";
        }
        // Closest Bone
        closestBone.text = "---";
    }

    public void PrintClosestBoneName(string boneName)
    {
        closestBone.text = boneName;
    }
		
	public void PrintHitObjects(string objects)
    {
        multiHitsConsole.text = objects;
    }

    /// <summary>
    /// Replaces the console with a line for this one hit. The bone text is reset to "---" for
    /// non-skinned hits but left alone for skinned ones, so a bone name printed just before remains
    /// visible.
    /// </summary>
    public void PrintHitsInformation(DRCHitInfo hit)
    {
        // label0 = Name
        if (labels.Count > 0 && labels[0])
        {
            labels[0].text = hit.hitObject.name;
        }
        // label1 = Object's Type
        if (labels.Count > 1 && labels[1])
        {
            labels[1].text = hit.hitObjectRenderer ? hit.hitObjectRenderer.name : "No Render Component";
        }
        // label2 = Shape Type
        if (labels.Count > 2 && labels[2])
        {
            labels[2].text = hit.shapeTransform.name;
        }
        // label3 = Surface Point
        if (labels.Count > 3 && labels[3])
        {
            labels[3].text = hit.hitPoint.ToString();
        }
        // label4 = Surface Normal
        if (labels.Count > 4 && labels[4])
        {
            labels[4].text = hit.hitNormal.ToString();
        }
        // label5 = Hit Distance
        if (labels.Count > 5 && labels[5])
        {
            labels[5].text = hit.hitDistance.ToString();
        }
        // label6 = Barycentric Coordinate
        if (labels.Count > 6 && labels[6])
        {
            labels[6].text = hit.barycentricCoordinate.ToString();
        }
        // label7 = Texture Coordinates
        if (labels.Count > 7 && labels[7])
        {
            labels[7].text = hit.textureCoordinates.ToString();
        }
        // label8 = Tiangle Index
        if (labels.Count > 8 && labels[8])
        {
            labels[8].text = hit.triangleIndex.ToString();
        }
        // label9 = Object Type
        if (labels.Count > 9 && labels[9])
        {
            labels[9].text = hit.hitObjectType.ToString();
        }
        // label10 = Tag
        if (labels.Count > 10 && labels[10])
        {
            labels[10].text = hit.drcTag;
        }
        // Multi Hits Information
        multiHitsConsole.text = "You hit: " + hit.hitObject.name + "\n";

        if (hit.hitObjectType != ObjectType.SkinnedMesh)
        {
            this.PrintClosestBoneName("---");
        }
    }
		
	/// <summary>
	/// Writes the current frame's Time.deltaTime, and does nothing when the label is unassigned.
	/// </summary>
	public void DeltaTime()
    {
        if (ui_deltaTime)
        {
            ui_deltaTime.text = "ms: " + Time.deltaTime.ToString();
        };
    }
		
	/// <summary>
	/// For 13 hits, this shows the details of hits[0], the names of the first ten hits, then "You
	/// hit: 3 more objects". An empty array leaves the labels unchanged and empties the console.
	/// </summary>
	public void PrintHitsInformation(DRCHitInfo[] hits)
    {
        if (hits.Length > 0) {
            this.PrintHitsInformation(hits[0]);
        }
        // Clears the line written by the single-hit overload so that hits[0] is not listed twice.
        ResetHitsList();
        int counter = 0;
        foreach (var hit in hits) {
            if (counter < 10) {
                multiHitsConsole.text += "You hit: " + hit.hitObject.name + "\n";
            } else {
                multiHitsConsole.text += "You hit: " + (hits.Length - counter).ToString() + " more objects";
                break;
            }
            counter++;
        }
    }	

    /// <summary>
    /// The label's parent must carry an Image, which is tinted half-transparent green when
    /// multi-threading is enabled and red when it is disabled.
    /// </summary>
    public void PrintMT() 
    {
        mt_State.text = (DRCS.UseMT) ? "Multi-Threading: enabled" : "Multi-Threading: disabled";
        mt_State.transform.parent.GetComponent<Image>().color = (DRCS.UseMT) ? new Color(0.1f,0.9f,0.1f,0.5f) : new Color(0.9f,0.1f,0.1f,0.5f);
    }

    public void ResetHitsList()
    {
        multiHitsConsole.text = string.Empty;
    }
		
	/// <summary>
	/// Appends a line without clearing anything, so callers call ResetHitsList first to start a
	/// fresh list.
	/// </summary>
	public void UpdateHitList(DRCHitInfo hI)
    {
        multiHitsConsole.text += "You hit: " + hI.hitObject.name + "\n";
    }
}
