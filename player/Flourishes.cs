using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    // The small flourishes the scene builders place on their objects: a button with an icon and a label that
    // tints them together, animated scenery started out of step, props that spin or wobble when tapped, and
    // placeholder clips whose animation events call the scripts.
    public static class Flourishes
    {
        // A MultiImageButton: its image is the target graphic, with an icon and a label under it.
        public static Button IconButton(string name, Transform parent, Vector2 pos, UnityAction onClick, float size, string label)
        {
            RectTransform rect = Build.Rect(name, parent, pos, new Vector2(size, size), typeof(Image));
            Build.Rect("Icon", rect, new Vector2(0f, size * 0.1f), new Vector2(size * 0.6f, size * 0.6f), typeof(Image)).GetComponent<Image>().raycastTarget = false;
            var text = Build.Rect("Label", rect, new Vector2(0f, -size * 0.35f), new Vector2(size, size * 0.3f), typeof(Text)).GetComponent<Text>();
            text.text = label;
            text.raycastTarget = false;
            var button = rect.gameObject.AddComponent<MultiImageButton>();
            button.transition = Selectable.Transition.ColorTint;
            button.colors = ColorBlock.defaultColorBlock;
            button.targetGraphic = rect.GetComponent<Image>();
            button.onClick.AddListener(onClick);
            return button;
        }

        // A clip of the given length whose one event calls `function` (with `argument`) at `time`, or at its end.
        public static AnimationClip Clip(string name, float length, string function, float time = -1f, float argument = 0f)
        {
            var clip = new AnimationClip { name = name, length = length };
            clip.AddEvent(new AnimationEvent { functionName = function, time = time < 0f ? length : time, floatParameter = argument });
            return clip;
        }

        // An animator looping the object's idle, advanced by a random part of a second each time it is enabled.
        public static void RandomStart(GameObject go, string controller)
        {
            go.Add<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(controller);
            go.AddComponent<RandomiseAnimationStartTime>();
        }

        public static TapToScaleObject TapToScale(string name, Transform parent, Vector3 pos, Camera camera, string sfxID)
        {
            var scale = Prop<TapToScaleObject>(name, parent, pos);
            scale.viewCamera = camera;
            scale.sfxID = sfxID;
            scale.tapPS = Build.Add<ParticleSystem>("TapPS", scale.transform);
            return scale;
        }

        public static TapToRotateObject TapToRotate(string name, Transform parent, Vector3 pos, Camera camera, string sfxID, Vector3 amount)
        {
            var rotate = Prop<TapToRotateObject>(name, parent, pos);
            rotate.viewCamera = camera;
            rotate.sfxID = sfxID;
            rotate.rotateAmount = amount;
            return rotate;
        }

        static T Prop<T>(string name, Transform parent, Vector3 pos) where T : Component
        {
            GameObject go = Build.Go(name, parent, typeof(MeshRenderer), typeof(BoxCollider));
            go.transform.position = pos;
            go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            return go.AddComponent<T>();
        }
    }
}
