/*
 * Swaps a renderer's main texture through the AnimationTextures frames on each physics step, and
 * removes itself at start when no frames are set.
 */
using UnityEngine;

public class BGWaterAnimator : MonoBehaviour {

	public Texture[] AnimationTextures;
	float curentIndex;
	Material material;
	int textureNameID;
	public float Speed = 0.6f;

	void Start () {
		if (AnimationTextures.Length <= 0) {
			Destroy (this);
			return;
		}
		textureNameID = Shader.PropertyToID ("_MainTex");
		Renderer renderer = gameObject.GetComponent<Renderer> ();
		material = renderer.material;
	}
	
	void FixedUpdate () {
		// The index is fractional, so at Speed 0.6 the values 0 and 0.6 both show frame 0.
		curentIndex += Speed;
		if (curentIndex >= AnimationTextures.Length) {
			curentIndex = 0;
		}
		material.SetTexture (textureNameID, AnimationTextures [(int)curentIndex]);
	}
}
