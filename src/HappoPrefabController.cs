/*
 * Swaps a character's visible model at runtime and keeps the parts that depend on it pointed at
 * the new one. SetOutfit records the current child's world pose, parent and animator controller,
 * then destroys that child. It spawns the prefab matching the requested type in the same place. It
 * then gives the new Animator to Happo, the look-at bone to BoneLookAt and the body material to
 * activeMaterial. SetupHappo runs SetOutfit before SetRuntimeAnimController, because the latter
 * writes to the Animator that SetOutfit stores.
 */
using System;
using UnityEngine;

[Serializable]
public class HappoSceneConfig
{
    /// <summary>
    /// Per-scene choice of character type and animator controller, with a cutscene name sprite and
    /// voice clip.
    /// </summary>
    public HappoType happoType;
    public RuntimeAnimatorController animController;
    public Sprite cutsceneNameSprite;
    public AudioClip cutsceneNameVOClip;
}

public class HappoPrefab : MonoBehaviour
{
    public HappoType happoType;
    public GameObject lookAtBone;
    public Renderer bodyRenderer;
}

public class HappoPrefabController : MonoBehaviour
{
    public HappoPrefab[] prefabs;
    /// <summary>
    /// The model instance in use; Awake reads its type into currentHappoType, so it must be
    /// assigned before Awake runs.
    /// </summary>
    public HappoPrefab activePrefabChild;

    protected HappoType currentHappoType;
    protected Animator anim;
    protected Material activeMaterial;

    void Awake()
    {
        currentHappoType = activePrefabChild.happoType;
    }

    public void SetupHappo(HappoSceneConfig sceneConfig)
    {
        //Prefabs
        SetOutfit(sceneConfig.happoType);

        //Anim Controller
        SetRuntimeAnimController(sceneConfig.animController);

    }

    public void SetOutfit(HappoType happoType)
    {
        currentHappoType = happoType;

        //Grab transform from Active Happo before it goes to the void.
        Vector3 worldPos = Vector3.zero;
        Quaternion worldRot = Quaternion.identity;
        Transform parentTransform = transform;
        Animator oldAnimController = null;
        RuntimeAnimatorController animCont = null;
        // With no current child, the new model spawns at the origin with no rotation under this
        // object, and no animator controller is carried over.
        if (activePrefabChild != null)
        {
            worldPos = activePrefabChild.transform.position;
            worldRot = activePrefabChild.transform.rotation;
            parentTransform = activePrefabChild.transform.parent;
            oldAnimController = activePrefabChild.GetComponent<Animator>();
            if (oldAnimController)
            {    
                animCont = oldAnimController.runtimeAnimatorController;
            }
            Destroy(activePrefabChild.gameObject);
            // The old body's material instance is not freed with its object, so it goes too.
            Destroy(activeMaterial);
        }
        
        //Find Prefab
        HappoPrefab prefab = GetPrefabForHappoType(currentHappoType);

        //Create new
        if (prefab == null)
        {
            // With no matching prefab, the old model is already destroyed and nothing replaces it;
            // currentHappoType still holds the requested type.
            return;
        }

        activePrefabChild = Instantiate(prefab, worldPos, worldRot, parentTransform);
        // Keeps the prefab's own name instead of the (Clone) suffix that Instantiate adds.
        activePrefabChild.gameObject.name = prefab.gameObject.name;
        anim = activePrefabChild.GetComponent<Animator>();
        if (anim != null)
        {
            // The old controller is carried over here; SetupHappo then replaces it with the
            // scene's controller.
            anim.runtimeAnimatorController = animCont;
        }

        //Claim new animator config
        Happo happo = GetComponent<Happo>();
        if (happo != null)
        {
            happo.attractAnimator = anim;
        }

        //Find Anim Take over prefabs
        BoneLookAt boneLookAt = GetComponent<BoneLookAt>();
        if (boneLookAt != null)
        {
            // When a BoneLookAt is present, each prefab needs its lookAtBone set.
            boneLookAt.bone = activePrefabChild.lookAtBone.transform;
        }

        //Set material ref
        if (activePrefabChild.bodyRenderer != null)
        {
            activeMaterial = activePrefabChild.bodyRenderer.material;
        }
    }

    private HappoPrefab GetPrefabForHappoType(HappoType type)
    {
        // The first prefab with a matching type wins; if none matches, a warning is logged and
        // null is returned.
        for (int i = 0; i < prefabs.Length; i++)
        {
            var prefabOption = prefabs[i];
            if (prefabOption.happoType == type)
                return prefabOption;
        }
        Debug.LogWarning("Happo prefab for type " + type + " does not exist");
        return null;
    }

    public void SetRuntimeAnimController(RuntimeAnimatorController controller)
    {
        anim.runtimeAnimatorController = controller;
    }

    public HappoType GetCurrentHappoType()
    {
        return currentHappoType;
    }

    public Animator GetAnimator()
    {
        return anim;
    }

    public Material GetActiveMaterial()
    {
        return activeMaterial;
    }

    public Renderer GetBodyRenderer()
    {
        return activePrefabChild.bodyRenderer;
    }
}
