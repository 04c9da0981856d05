/*
 * A painting task in which the player picks a colour from the paint pot selector and taps a rocket
 * part to paint it. The tapped collider index recolours the matching renderer in three parallel
 * arrays: the rocket, the payoff rocket and the payoff cutscene rocket. It also records that
 * part's colour in SettingsModule. Enabling the task shows the selector with pot 1 chosen and
 * swaps the scene music for the task track after half a second. Completing the task switches back
 * to the main music.
 */
using UnityEngine;
using Pixelplacement;

public class PaintRocketTask : Task
{
    public PaintPotSelector paintPotSelector;

	public Collider[] rocketColliders;
	public MeshRenderer[] rocketMeshRenderers;
    public MeshRenderer[] payoffRocketMeshRenderers;
    public MeshRenderer[] payoffCutsceneRocketMeshRenderers;

    private Color selectedColour;

    protected override void Awake()
    {
		base.Awake();

        // Before any painting, resets all three renderer sets and the four stored part colours to
        // the default.
        SetRocketToDefaultColour();

		// From here on, every pot selection updates selectedColour.
		this.paintPotSelector.PaintPotSelectedEvent += SetColour;
	}

    #region - Task -

    public override void Enable()
    {
		base.Enable();

        showCompleteButton = true;

		this.attractAnimator.gameObject.SetActive(false);
        this.paintPotSelector.gameObject.SetActive(true);
        this.paintPotSelector.SetPotSelected(1, false);
        this.parentGame.StopMainSceneMusic();
        // Invoke finds the delayed call by name, so PlayTaskMusic must keep that exact name.
        Invoke("PlayTaskMusic", 0.5f);
    }

    public override void Disable()
    {
		base.Disable();

		this.attractAnimator.gameObject.SetActive(true);
		this.paintPotSelector.gameObject.SetActive(false);
    }

    private void PlayTaskMusic()
    {
        AudioObject taskMusic = AudioController.Play("music_80s");
        if (taskMusic != null)
        {
            AudioSource audioSource = taskMusic.GetComponent<AudioSource>();
            // spatialBlend 0 plays the track as 2D, unaffected by where the listener is.
            audioSource.spatialBlend = 0.0f;
        }
    }

    private void StopTaskMusic()
    {
        if (AudioController.IsPlaying("music_80s"))
        {
            AudioController.Stop("music_80s", 0.2f);
        }
    }

    protected override void Update()
    {
		base.Update();

		ProcessInput();
    }

    #endregion

    private void SetRocketToDefaultColour()
    {
        for (int i = 0; i < this.rocketMeshRenderers.Length; ++i)
        {
			// Reading .material gives each renderer its own material instance, so recolouring one
			// leaves other objects that share the asset untouched.
			Material material = this.rocketMeshRenderers[i].material;
			material.SetColor("_Color", SettingsModule.Instance.rocketDefaultColour);
        }

		for (int i = 0; i < this.payoffRocketMeshRenderers.Length; ++i)
		{
			Material material = this.payoffRocketMeshRenderers[i].material;
			material.SetColor("_Color", SettingsModule.Instance.rocketDefaultColour);
		}

		for (int i = 0; i < this.payoffCutsceneRocketMeshRenderers.Length; ++i)
		{
			Material material = this.payoffCutsceneRocketMeshRenderers[i].material;
			material.SetColor("_Color", SettingsModule.Instance.rocketDefaultColour);
		}

		// These four colours match the four part indices handled in ProcessInput.
		SettingsModule.Instance.rocketConeColour = SettingsModule.Instance.rocketDefaultColour;
		SettingsModule.Instance.rocketDoorColour = SettingsModule.Instance.rocketDefaultColour;
		SettingsModule.Instance.rocketFinColour = SettingsModule.Instance.rocketDefaultColour;
		SettingsModule.Instance.rocketBodyColour = SettingsModule.Instance.rocketDefaultColour;
	}

	private void ProcessInput()
	{
		Vector3 touchPos = MPInput.GetTouchEnded();
		// Vector3.zero is treated as no touch ending this frame.
		if (touchPos != Vector3.zero)
		{
			Ray ray = taskCamera.ScreenPointToRay(touchPos);
            RaycastHit hit;
			// rocketColliders[i] must line up with index i in all three renderer arrays, and each
			// of those arrays must be at least as long. Only the first collider hit in array order
			// is painted, then the method returns.
			for (int i = 0; i < rocketColliders.Length; ++i)
            {
                Collider collider = rocketColliders[i];
				if (collider.Raycast(ray, out hit, Mathf.Infinity))
				{
					Material material = this.rocketMeshRenderers[i].material;
					material.SetColor("_Color", this.selectedColour);

					Material payoffMaterial = this.payoffRocketMeshRenderers[i].material;
					payoffMaterial.SetColor("_Color", this.selectedColour);

					Material payoffCutsceneMaterial = this.payoffCutsceneRocketMeshRenderers[i].material;
					payoffCutsceneMaterial.SetColor("_Color", this.selectedColour);

					// Indices 0 to 3 map to cone, door, fin and body; a higher index still
					// recolours the renderers but stores no colour.
					switch (i)
                    {
						case 0:
							SettingsModule.Instance.rocketConeColour = this.selectedColour;
							break;
						case 1:
							SettingsModule.Instance.rocketDoorColour = this.selectedColour;
							break;
						case 2:
							SettingsModule.Instance.rocketFinColour = this.selectedColour;
							break;
						case 3:
							SettingsModule.Instance.rocketBodyColour = this.selectedColour;
							break;
                    }

                    if (handHelper != null && handHelper.IsActive())
                    {
						HideHandHelper(false);
					}

                    // Starts as the tip sound, so an index past 3 plays it.
                    string sfxID = "rocket_paint_tip";
                    switch (i)
                    {
                        case 0:
							sfxID = "rocket_paint_tip";
                            break;
                        case 1:
							sfxID = "rocket_paint_door";
                            break;
                        case 2:
							sfxID = "rocket_paint_legs";
							break;
                        case 3:
							sfxID = "rocket_paint_body";
							break;
                    }
                    AudioController.Play(sfxID);
                    return;
                }
            }
        }
    }

	public void SetColour(Color colour)
    {
		this.selectedColour = colour;
	}

    /// <summary>
    /// Finds which submesh holds the hit triangle. triangleIndex times 3 is its first index in the
    /// flattened triangle list, and each submesh's index count is subtracted until the offset falls
    /// inside one. For example, with submeshes of 30 and 60 indices, triangleIndex 12 gives offset
    /// 36; that is past 30, leaving 6 inside submesh 1. Needs a MeshCollider hit with a
    /// MeshRenderer on the same object.
    /// </summary>
    private Material GetMaterialFromHit(RaycastHit hit)
    {
		MeshCollider meshCollider = hit.collider as MeshCollider;
		Mesh mesh = meshCollider.sharedMesh;
		int indexOffset = hit.triangleIndex * 3;
		int i = 0;
        for (; i < mesh.subMeshCount; ++i)
        {
			int indexCount = mesh.GetTriangles(i).Length;
			if (indexCount > indexOffset)
			{
				break;
			}

			indexOffset -= indexCount;
		}
		
        return meshCollider.GetComponent<MeshRenderer>().sharedMaterials[i];
    }
	
    #region - Task Events -

    public override void Complete()
    {
		base.Complete();

		// Stops the task track only if it is still playing, then brings back the main music and
		// plays a sting.
		StopTaskMusic();
		parentGame.PlayMainSceneMusic();
		AudioController.Play("music_descending_sting");
    }

	private void OnDestroy()
	{
	}

    #endregion
}
