/*
 * Makes the camera on this object render with the assigned replacement shader, even in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShadowCaster : MonoBehaviour
{

    public Shader shader;

    void Awake()
    {
        GetComponent<Camera>().SetReplacementShader(shader, null);
    }
}
