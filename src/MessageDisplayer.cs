/*
 * Shows queued timed messages one at a time over the message camera. AddToQueue appends to
 * messageQueue; FixedUpdate, while nothing is shown, takes the entry at index 0, applies its text,
 * colour and background and starts the timer, then once the timer reaches the entry's time removes
 * that entry and hides both objects. Init must run before anything else, since it creates the
 * queue and both display objects. RemoveAllMessages empties the queue and hides the display at
 * once.
 */
using UnityEngine;

public class MessageDisplayer : MonoBehaviour
{
	public class DisplayMessage
	{
		public string text;	
		/// <summary>
		/// Seconds the message stays visible once FixedUpdate has shown it.
		/// </summary>
		public float time;	
		public int color;
	}
	
    // ________________________________________________________________________________________
    private SystemRegistry	mReg;
	
	private ScreenSprite background;
	private FontBasic text;
	
	private FlexList messageQueue;
	private DisplayMessage currMessage;
	
	private float timer;
	private bool flagMessageIsCurrentlyDisplayed;

	// ________________________________________________________________________________________
	public void Init(SystemRegistry reg)
	{
		mReg = reg;
		
		messageQueue = new FlexList();

		background = reg.factory.CreateScreenSprite(reg, reg.cameraMessage, "dlg_message_bg.png");
		background.transform.parent = gameObject.transform;
		background.SetPosition(background.GetCenterX(), background.GetCenterY() - mReg.camera.camera.rect.y / 2, SystemRegistry.Z_MESSAGE+1);		// adjusted to grid and should remain as negative
		background.SetActive(false);

		text = reg.factory.CreateScreenFont(reg, reg.cameraMessage, 1.0f);	// when two lines, then font size smaller
		text.transform.parent = gameObject.transform;
		text.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		text.SetActive(false);
		
		flagMessageIsCurrentlyDisplayed = false;
	
		gameObject.SetActive(true);
	}
	
	// ________________________________________________________________________________________
	public void AddToQueue(string text, int color, float seconds)
	{ 
		DisplayMessage message = new DisplayMessage();
			
		message.text = text;
		message.time = seconds; 
		message.color = color;
		
		messageQueue.Add(message);
	}

	// ________________________________________________________________________________________
	public void RemoveAllMessages()
	{
		// switch off any message currently displayed
		flagMessageIsCurrentlyDisplayed = false;
		
		// This also drops the entry being shown, because it stays in the queue while displayed;
		// FixedUpdate never reaches its Remove because the flag is already false.
		messageQueue.Clear();
		
		background.SetActive(false);
		text.SetActive(false);
	}

	// ________________________________________________________________________________________
	private void FixedUpdate() 
	{
		if (flagMessageIsCurrentlyDisplayed)
		{
			// Time.deltaTime inside FixedUpdate returns the fixed timestep, so timer grows by one
			// step per call.
			timer += Time.deltaTime;
			
			if (timer >= currMessage.time)
			{
				flagMessageIsCurrentlyDisplayed = false;
				
				// The shown entry stays at index 0 until this point, so IsMessagePending remains
				// true while it is displayed; the next entry is picked up on a later FixedUpdate.
				messageQueue.Remove(currMessage);
				
				background.SetActive(false);
				text.SetActive(false);				
			}
		}
		else
		{
			if (IsMessagePending())
			{
				currMessage = (DisplayMessage) messageQueue[0];
				text.SetColorMaterial(currMessage.color);
				text.SetText(currMessage.text);
				text.SetPosition(text.GetCenterX(), text.GetCenterY() - mReg.camera.camera.rect.y / 2, SystemRegistry.Z_MESSAGE);	// adjusted to grid and should remain as negative
				
				// Only COLOR_BLACK uses the plain background. Every other colour gets the chest
				// background.
				if (currMessage.color == GameConfiguration.COLOR_BLACK)
				{
					background.ChangeMaterial(mReg.factory.GetMaterial("dlg_message_bg.png"));
				}
				else
				{
					background.ChangeMaterial(mReg.factory.GetMaterial("dlg_message_bg_chest.png"));
				}
				
				flagMessageIsCurrentlyDisplayed = true;
				
				background.SetActive(true);
				text.SetActive(true);
				
				timer = 0f;
			}
		}
	}

	// ________________________________________________________________________________________
	public bool IsMessagePending()
	{
		return (messageQueue.Count != 0);
	}
}
