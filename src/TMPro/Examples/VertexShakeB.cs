using System.Collections;
using UnityEngine;


namespace TMPro.Examples
{

    /// <summary>
    /// Every 0.1 s each visible character is scaled by a random amount around its own baseline
    /// midpoint, then the whole line is tilted by one random angle around the line's midpoint.
    /// </summary>
    public class VertexShakeB : MonoBehaviour
    {

        private TMP_Text m_TextComponent;
        private bool hasTextChanged;

        public float AngleMultiplier = 1.0f;
        public float SpeedMultiplier = 1.0f;
        public float CurveScale = 1.0f;


        void Awake()
        {
            // Needs a TMP_Text on the same GameObject; the coroutine dereferences it without a
            // null check.
            m_TextComponent = GetComponent<TMP_Text>();
        }


        void OnEnable()
        {
            // Subscribe to event fired when text object has been regenerated.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        }

        void OnDisable()
        {
            // UnSubscribe to event fired when text object has been regenerated.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        }

        void Start()
        {
            StartCoroutine(AnimateVertexColors());
        }

        void ON_TEXT_CHANGED(Object obj)
        {
            // The event fires for every TMP text object in the scene, so only this component's own
            // regeneration may trigger a new copy.
            if (obj == m_TextComponent)
                hasTextChanged = true;
        }


        IEnumerator AnimateVertexColors()
        {
            // Force an update of the mesh to get valid mesh info.
            m_TextComponent.ForceMeshUpdate();

            TMP_TextInfo textInfo = m_TextComponent.textInfo;


            // Starts empty so the first pass, forced by the flag below, allocates one buffer per
            // mesh.
            Vector3[][] copyOfVertices = new Vector3[0][];

            hasTextChanged = true; // Set Flag to get initial copy of mesh vertices.

            while (true)
            {
                // Allocate new vertices
                if (hasTextChanged)
                {

                    // The outer array only grows; when the sub-mesh count shrinks, the extra slots
                    // are kept but never pushed.
                    if (copyOfVertices.Length < textInfo.meshInfo.Length)
                    {
                        copyOfVertices = new Vector3[textInfo.meshInfo.Length][];
                    }

                    // Update the copy of the vertices for each sub text object (mesh info)
                    for (int i = 0; i < textInfo.meshInfo.Length; i++)
                    {
                        int length = textInfo.meshInfo[i].vertices.Length;
                        // Each buffer matches its mesh's vertex count; fresh arrays are
                        // zero-filled and only the quads of visible characters are written below.
                        copyOfVertices[i] = new Vector3[length];
                    }

                    hasTextChanged = false;
                }


                int characterCount = textInfo.characterCount;

                // Check if Text object contains any characters.
                if (characterCount == 0)
                {
                    // With no characters there is nothing to move, so poll four times a second and
                    // leave the meshes as they are.
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }


                // Iterate through each line of the text.
                int lineCount = textInfo.lineCount;

                for (int i = 0; i < lineCount; i++)
                {
                    // Get the index of the first character in the line.
                    int firstCharacterIndex = textInfo.lineInfo[i].firstCharacterIndex;

                    // Get the index of the last character in the line.
                    int lastCharacterIndex = textInfo.lineInfo[i].lastCharacterIndex;

                    // Pivot for the line tilt, halfway between the first character's bottom-left
                    // and the last's top-right, e.g. (0,0) and (200,40) give (100,20).
                    Vector3 midLineOffset = (textInfo.characterInfo[firstCharacterIndex].bottomLeft + textInfo.characterInfo[lastCharacterIndex].topRight) / 2;

                    // One angle for the whole line, at most a quarter degree either way; rotating
                    // only about z keeps the glyphs in the text plane.
                    float randomAngle = Random.Range(-0.25f, 0.25f);
                    Quaternion lineRotationOffset = Quaternion.Euler(0, 0, randomAngle);


                    // Iterate through the characters in the line.
                    for (int j = firstCharacterIndex; j <= lastCharacterIndex; j++)
                    {

                        // Characters with no rendered quad, such as spaces, have no vertices to
                        // move.
                        if (!textInfo.characterInfo[j].isVisible)
                            continue;

                        // Get the index of the material / sub text object used by this character.
                        int materialIndex = textInfo.characterInfo[j].materialReferenceIndex;


                        // Get the index of the first vertex of this character.
                        int vertexIndex = textInfo.characterInfo[j].vertexIndex;


                        // Get a reference to the vertices array.
                        Vector3[] sourceVertices = textInfo.meshInfo[materialIndex].vertices;


                        // Determine the center point of each character around its baseline and adjusting the angle of deviation arround the center point.
                        Vector3 charMidBasline = (sourceVertices[vertexIndex + 0] + sourceVertices[vertexIndex + 2]) / 2;
                        
                        // Need to translate the character to its midpoint then transform then translate back.
                        copyOfVertices[materialIndex][vertexIndex + 0] = sourceVertices[vertexIndex + 0] - charMidBasline;
                        copyOfVertices[materialIndex][vertexIndex + 1] = sourceVertices[vertexIndex + 1] - charMidBasline;
                        copyOfVertices[materialIndex][vertexIndex + 2] = sourceVertices[vertexIndex + 2] - charMidBasline;
                        copyOfVertices[materialIndex][vertexIndex + 3] = sourceVertices[vertexIndex + 3] - charMidBasline;


                        // Each character gets its own size factor, within 5% of the original.
                        float randomScale = Random.Range(0.95f, 1.05f);

                        // Scaling is about the origin, which is the baseline midpoint after the
                        // subtraction. The Vector3.one translation shifts every vertex one unit
                        // per axis; since the copy is rebuilt from the source each pass, the shift
                        // does not build up.
                        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.one, Quaternion.identity, Vector3.one * randomScale);
                        copyOfVertices[materialIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 0]);
                        copyOfVertices[materialIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 1]);
                        copyOfVertices[materialIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 2]);
                        copyOfVertices[materialIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 3]);


                        // Moving back after scaling makes the subtract, scale, add order grow each
                        // glyph in place rather than toward the mesh origin.
                        copyOfVertices[materialIndex][vertexIndex + 0] += charMidBasline;
                        copyOfVertices[materialIndex][vertexIndex + 1] += charMidBasline;
                        copyOfVertices[materialIndex][vertexIndex + 2] += charMidBasline;
                        copyOfVertices[materialIndex][vertexIndex + 3] += charMidBasline;


                        // Offset to midpoint of line
                        copyOfVertices[materialIndex][vertexIndex + 0] -= midLineOffset;
                        copyOfVertices[materialIndex][vertexIndex + 1] -= midLineOffset;
                        copyOfVertices[materialIndex][vertexIndex + 2] -= midLineOffset;
                        copyOfVertices[materialIndex][vertexIndex + 3] -= midLineOffset;


                        // Setup Rotation for each character.
                        matrix = Matrix4x4.TRS(Vector3.one, lineRotationOffset, Vector3.one);

                        // Same rotation for every character of the line, so the line tilts as one
                        // piece around its midpoint.
                        copyOfVertices[materialIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 0]);
                        copyOfVertices[materialIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 1]);
                        copyOfVertices[materialIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 2]);
                        copyOfVertices[materialIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 3]);


                        // Re-Offset back to line baseline
                        copyOfVertices[materialIndex][vertexIndex + 0] += midLineOffset;
                        copyOfVertices[materialIndex][vertexIndex + 1] += midLineOffset;
                        copyOfVertices[materialIndex][vertexIndex + 2] += midLineOffset;
                        copyOfVertices[materialIndex][vertexIndex + 3] += midLineOffset;

                    }
                }

                // Push changes into meshes
                for (int i = 0; i < textInfo.meshInfo.Length; i++)
                {
                    // Assigning to mesh.vertices copies the array, so textInfo's source vertices
                    // stay at the unmodified layout for the next pass.
                    textInfo.meshInfo[i].mesh.vertices = copyOfVertices[i];
                    // Index 0 is the main text mesh; higher indices are sub-meshes using other
                    // materials.
                    m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
                }

                // Ten updates a second give a jittery shake rather than smooth motion.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
