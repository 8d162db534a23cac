/*
 * Turns mouse clicks and arrow-key presses into direction calls on the controllerScript attached
 * to the main camera. It does this only while that controller reports the game as initialized and
 * started, and as not paused by either flag.
 */
using UnityEngine;

namespace Games.Synapse

{
    public class inputScript : MonoBehaviour
    {
	    private controllerScript controller;

	    void Start ()
	    {
		    // Update reads this reference every frame, so the main camera must carry a
		    // controllerScript.
		    controller = Camera.main.GetComponent<controllerScript>();
	    }

	    void Update ()
	    {
		    if(!controller.gameInitialized || !controller.started ||controller.paused||controller.gamePaused)
			    return;
		    if (Input.GetMouseButtonDown(0))
		    {
			    Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			    
                // Clicks within 64 pixels of any screen edge are dropped; for example, x = 30 is
                // ignored on every screen size.
                if(mousePos.x<(64) || mousePos.x>Screen.width-(64) || mousePos.y<(64) || mousePos.y>Screen.height-(64))
				    return;

			    Vector2 neuronPos = controller.GetNeuronPosition();

			    Vector2 mouseClickPos = mousePos-neuronPos;
			
			    // The larger absolute component of the offset from the neuron picks the direction.
			    // (50, -20) gives Right and (10, -40) gives Down. If both magnitudes are equal,
			    // including a click exactly on the neuron, nothing is sent.
			    if(mouseClickPos.x>0 && Mathf.Abs(mouseClickPos.x)>Mathf.Abs(mouseClickPos.y))
				    controller.ArrowPressed(KeyCode.RightArrow);
			    else if(mouseClickPos.x<0 && Mathf.Abs(mouseClickPos.x)>Mathf.Abs(mouseClickPos.y))
				    controller.ArrowPressed(KeyCode.LeftArrow);
			    else if(mouseClickPos.y>0 && Mathf.Abs(mouseClickPos.y)>Mathf.Abs(mouseClickPos.x))
				    controller.ArrowPressed(KeyCode.UpArrow);
			    else if(mouseClickPos.y<0 && Mathf.Abs(mouseClickPos.y)>Mathf.Abs(mouseClickPos.x))
				    controller.ArrowPressed(KeyCode.DownArrow);

		    }

		    // Keys are checked separately from the click, so a click and a key in the same frame
		    // each call ArrowPressed.
		    if (Input.GetKeyDown(KeyCode.UpArrow))
			    controller.ArrowPressed(KeyCode.UpArrow);
		    if (Input.GetKeyDown(KeyCode.DownArrow))
			    controller.ArrowPressed(KeyCode.DownArrow);
		    if (Input.GetKeyDown(KeyCode.LeftArrow))
			    controller.ArrowPressed(KeyCode.LeftArrow);
		    if (Input.GetKeyDown(KeyCode.RightArrow))
			    controller.ArrowPressed(KeyCode.RightArrow);
	    }
    }
}
