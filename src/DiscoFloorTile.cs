using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lights up while any non-sphere collider is on it, picking a colour none of its neighbours is
/// showing.
/// </summary>
public class DiscoFloorTile : MonoBehaviour
{
	private Color[] possibleColours = {
		Color.red, Color.yellow, Color.green, Color.cyan, Color.magenta
	};

	public DiscoFloorTile[] neighbouringFloorTiles;

	private Renderer meshRenderer;
	private bool isLit;
	private Color activeColour = Color.white;

	/// <summary>
	/// Several colliders can overlap at once; the colour only changes on the first entry and resets
	/// on the last exit.
	/// </summary>
	private List<Collider> activeColliders = new List<Collider>();
	private BoxCollider boxCollider;

	private void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();
		boxCollider = GetComponent<BoxCollider>();
		boxCollider.enabled = false;
	}

	void LateUpdate()
	{
		// this enables the box collider a frame later so the OnTriggerEnter doesn't get immediately triggered by a hanging sphere collider on a happo that isn't being sent to back
		if(boxCollider.enabled == false)
		{
			boxCollider.enabled = true;
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other is SphereCollider) return; // ignore the sphere colliders used when sending happos to the back
		if (activeColliders.Contains(other) == false)
		{
			if(activeColliders.Count == 0)
			{
				ApplyNewTileColour();
			}
			activeColliders.Add(other);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (other is SphereCollider) return; // ignore the sphere colliders used when sending happos to the back
		if (activeColliders.Contains(other))
		{
			activeColliders.Remove(other);
			if(activeColliders.Count == 0)
			{
				ResetTileColour();
			}
		}
	}

	void ApplyNewTileColour()
	{
		if(meshRenderer != null)
		{
			activeColour = GetRandomColour();
			meshRenderer.material.color = activeColour;
		}
	}

	void ResetTileColour()
	{
		if(meshRenderer != null)
		{
			activeColour = Color.white;
			meshRenderer.material.color = activeColour;
		}
	}

	Color GetRandomColour()
	{
		// Works on a copy so taking out neighbours' colours never shrinks the shared list.
		List<Color> tempPossibleColours = new List<Color>(possibleColours);
		for(int i = 0; i < neighbouringFloorTiles.Length; i++)
		{
			Color color = neighbouringFloorTiles[i].GetActiveColour();
			if(tempPossibleColours.Contains(color))
			{
				tempPossibleColours.Remove(color);
			}
		}
		// With five colours and four or fewer lit neighbours there is always a choice left; if
		// every colour is taken, Range(0, 0) returns 0 and indexing the empty list throws.
		return tempPossibleColours[UnityEngine.Random.Range(0, tempPossibleColours.Count)];
	}

	public Color GetActiveColour()
	{
		return activeColour;
	}

	// this is called from when Happo's baselines are restored or shifted to the back
	public void CheckContainsHappoColliders(bool turnOffTile)
	{
		for (int i = 0; i < activeColliders.Count; i++)
		{
			Collider c = activeColliders[i];
			if(turnOffTile)
			{
				// Only clears the tile when a Happo collider on it has been turned off, since no
				// exit event comes then; the collider is dropped so the next entry lights it again.
				if(c.gameObject.activeInHierarchy == false && c.gameObject.GetComponent<Happo>() != null)
				{
					activeColliders.RemoveAt(i);
					i--;
					ResetTileColour();
				}
			}
			else
			{
				if(c.gameObject.GetComponent<Happo>() != null)
				{
					ApplyNewTileColour();
				}
			}
		}
	}
}
