/*
 * Scrolls the main texture vertically while the parent Animator's ArrowGo is true, adding
 * ArrowSpeed times frame time to an offset that persists, so scrolling resumes where it stopped.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour
{
    //Scroll main texture based on time
	public bool isEnabled;
	public Renderer rend;

	private Animator animator;

	private float scrollSpeed;
	private float offset;

	void Start ()
	{
		rend = GetComponent<Renderer>();
		animator = transform.parent.gameObject.GetComponent<Animator>();
	}
	
	void Update ()
	{
		isEnabled = animator.GetBool("ArrowGo");
		if(isEnabled)
		{
			scrollSpeed = animator.GetFloat("ArrowSpeed");
		    offset += Time.deltaTime * scrollSpeed;
		    rend.material.SetTextureOffset ("_MainTex", new Vector2(0,offset));
		}
	}
}
