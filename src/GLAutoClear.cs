/*
 * Before each render of this camera, clears only the depth buffer.
 */
using UnityEngine;

public class GLAutoClear : MonoBehaviour {

	void OnPreRender() {
		GL.Clear(true, false, Color.red);
	}
}
