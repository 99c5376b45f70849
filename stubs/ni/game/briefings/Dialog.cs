// Stand-in for the ni framework's briefings: a dialog is a list of frames (background, left/right character art and text); its window shows one frame at a time and a click moves on.
using System.Collections.Generic;
using ni.game.briefings;
using ni.utils.str;

namespace ni.game.briefings
{
	public partial class DialogFrame
	{
		public Str myBackgroundRes;
		public Str myLeftRes;
		public Str myRightRes;
		public string myLeftText;
		public string myRightText;
	}

	public partial class Dialog
	{
		private readonly List<DialogFrame> myFrames;
		private int myCurrentFrame;
		public bool myIsFinished;

		public Dialog(List<DialogFrame> frames)
		{
			myFrames = frames;
		}

		public int getCurrentFrame()
		{
			return myCurrentFrame;
		}

		public DialogFrame getFrame()
		{
			return myFrames[myCurrentFrame];
		}

		/// <summary>Moves to the next frame; false (and finished) after the last one.</summary>
		public bool next()
		{
			if (myCurrentFrame + 1 >= myFrames.Count)
			{
				finish();
				return false;
			}
			myCurrentFrame++;
			return true;
		}

		public void finish()
		{
			myIsFinished = true;
		}
	}
}

namespace ni.ui
{
	/// <summary>Shows a dialog's frames; a click shows the next one, after the last it closes.</summary>
	public partial class BaseDialogWindow : UIWindowBase
	{
		protected Dialog currentDialog;

		public void setDialog(Dialog dialog)
		{
			currentDialog = dialog;
			initialize(dialog.getFrame());
		}

		public virtual void initialize(DialogFrame frame)
		{
		}

		public virtual void destroyTweens()
		{
		}

		public override void click()
		{
			if (currentDialog == null)
			{
				return;
			}
			if (currentDialog.next())
			{
				initialize(currentDialog.getFrame());
			} else
			{
				destroyTweens();
				close();
			}
		}
	}
}
