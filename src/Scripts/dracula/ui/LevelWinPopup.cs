/*
 * Shows the level-win popup: it hides or fills the survival-mode time labels, animates up to three
 * star meshes into place, and sets what the next button does depending on whether the last level
 * was just won. onCreated looks up the labels, buttons and stars once and saves each star's rest
 * position. initialize must run before each showing: it cancels the jobs and tweens left from the
 * previous run, then builds a new set for each earned star and starts them from delayed jobs, one
 * per star. Hiding the popup cancels the same two lists, so no tween keeps moving the stars of a
 * closed window.
 */
using Gameplay;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.timing;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using Timing;
using UnityEngine;

namespace dracula.ui
{
	public class LevelWinPopup : UIWindowBase
	{
		private TextObjectTMP myYourTimeLabel;
		private NIButtonMesh myNextButton;
		private NIButtonMesh myRestartButton;
		private List<Tween> myTweens = new List<Tween>();
		private List<JobHandle> myJobs = new List<JobHandle>();
		/// <summary>
		/// Exactly three star slots, looked up as children "Star0" to "Star2"; the loops below
		/// assume this length.
		/// </summary>
		private MeshAnimatorObject[] myStars = new MeshAnimatorObject[3];
		private Vector3[] myStarLocalPositions = new Vector3[3];

		protected override void onCreated()
		{
			base.onCreated();
			myYourTimeLabel = getChildByName<TextObjectTMP>("YourTimeLabel");
			for (var i = 0; i < myStars.Length; ++i)
			{
				myStars[i] = getChildByName<MeshAnimatorObject>("Star" + i);
				// Saved once so every initialize call animates from the authored layout, not from
				// wherever a cancelled tween left the star.
				myStarLocalPositions[i] = myStars[i].transform.localPosition;
			}
			myRestartButton = getChildByName<NIButtonMesh>("RestartButton");
			myRestartButton.addListener(delegate(NIButtonBaseMesh btn) {
				hideNow();
			});
			myNextButton = getChildByName<NIButtonMesh>("NextButton");
		}

		public void initialize()
		{
			// Clearing first stops old tweens from running against the new ones and keeps both
			// lists from growing across repeated calls.
			cancelJobsAndTweens();

			// Outside survival mode all three stars are always shown; in survival the earned count
			// comes from a game variable.
			var totalLevelStars = 3;

			if (!GameContext.isSurvivalMode())
			{
				myYourTimeLabel.setActive(false);
			}
			else
			{
				myYourTimeLabel.setActive(true);
				// Only stars with index below this count are animated: a value of 3 or more shows
				// all three, and 0 or less shows none.
				totalLevelStars = TypeConvert.asInt(GameContext.gameVariableRegistry.getVariable(Str.create("lastLevelStars")).getValue());
				setTextAsIs("YourTimeValue", StringUtils.millisecondsToTimeString(TypeConvert.asInt(GameContext.gameVariableRegistry.getVariable(Str.create("lastLevelTime")).getValue())));
				setTextAsIs("BestTimeValue", StringUtils.millisecondsToTimeString(TypeConvert.asInt(GameContext.gameVariableRegistry.getVariable(Str.create("lastLevelBestTime")).getValue())));
			}

			myNextButton.setEnabled(true);
			myRestartButton.setEnabled(true);

			var expressiveness = 2f;
			for (int i = 0; i < 3; ++i)
			{
				// Each star starts 0.1 further along z; the first X leg keeps that offset and the
				// second leg restores the saved z.
				myStars[i].transform.localPosition = PositionHelper.withZ(myStarLocalPositions[i], myStarLocalPositions[i].z + 0.1f);
				if (i < totalLevelStars)
				{
					myStars[i].setActive(true);
					var star = myStars[i];
					var localPosition = myStarLocalPositions[i];
					// The star swings out to local x of -5 or +5. This is an absolute target, not
					// an offset from its rest x, and the side is picked by the sign of a random
					// value.
					var dx = UnityEngine.Random.Range(-1f, 1f) < 0 ? -5f : 5f;
					Tween starTweenX = new TweenSequence(new Tween[] {
						new FloatTween(1f, localPosition.x, dx, Ease.OutQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localPosition = new Vector3(floatValue, star.transform.localPosition.y, localPosition.z + 0.1f);
							// Each callback writes the Unity transform and the
							// TransformDataComponent with the same values so the two stay in step.
							star.TransformDataComponent.setLocalPosition(new Vector3(floatValue, star.TransformDataComponent.localY, localPosition.z + 0.1f));
						}, false),
						new FloatTween(1f, dx, localPosition.x, Ease.InQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localPosition = new Vector3(floatValue, star.transform.localPosition.y, localPosition.z);
							star.TransformDataComponent.setLocalPosition(new Vector3(floatValue, star.TransformDataComponent.localY, localPosition.z));
						}, false)
					}, false);
					myTweens.Add(starTweenX);
					// The star appears 2 above its slot, rises to 3 above over 1 s, then falls
					// back to its slot over 1 s. This matches the 2 s of the X sequence, so it
					// lands as the X swing ends.
					Tween starTweenY = new TweenSequence(new Tween[] {
						new FloatTween(1f, localPosition.y + 2f, localPosition.y + 3f, Ease.OutQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localPosition = new Vector3(star.transform.localPosition.x, floatValue, star.transform.localPosition.z);
							star.TransformDataComponent.setLocalPosition(new Vector3(star.TransformDataComponent.localX, floatValue, star.TransformDataComponent.localZ));
						}, false),
						new FloatTween(1f, localPosition.y + 3f, localPosition.y, Ease.InQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localPosition = new Vector3(star.transform.localPosition.x, floatValue, star.transform.localPosition.z);
							star.TransformDataComponent.setLocalPosition(new Vector3(star.TransformDataComponent.localX, floatValue, star.TransformDataComponent.localZ));
						}, false)
					}, false);
					// The sound plays only when the Y sequence completes, which is the moment the
					// star lands.
					starTweenY.setCompleteHandler(delegate() {
						GameContext.soundManager.playSound("win_star", false, 8, false);
					});
					myTweens.Add(starTweenY);

					// Scale shrinks from 1.12 to 0.94 across the 2 s flight, then pops to 1.64 and
					// settles at 1 over 0.15 s each. That gives a pulse right after landing.
					Tween scaleTween = new TweenSequence(new Tween[] {
						new FloatTween(2f, 1.12f, 0.94f, Ease.OutQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localScale = new Vector3(floatValue, floatValue, 1);
							star.TransformDataComponent.setScale(floatValue, floatValue);
						}, false),
						new FloatTween(0.15f, 0.94f, 1.64f, Ease.OutQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localScale = new Vector3(floatValue, floatValue, 1);
							star.TransformDataComponent.setScale(floatValue, floatValue);
						}, false),
						new FloatTween(0.15f, 1.64f, 1f, Ease.InQuad, delegate(object value)
						{
							var floatValue = (float)value;
							star.transform.localScale = new Vector3(floatValue, floatValue, 1);
							star.TransformDataComponent.setScale(floatValue, floatValue);
						}, false)
					}, false);
					myTweens.Add(scaleTween);

					var rotateTween = TweenFactory.rotate(star.transform, 1f, 2.3f);
					// Kept in the list with the others so cancelJobsAndTweens stops it too.
					myTweens.Add(rotateTween);

					// The delay is expressiveness * i * 200, so stars 0, 1 and 2 start at 0, 400
					// and 800. The handle is kept so a hide before that time removes the job, and
					// the job never starts tweens that have already been destroyed.
					myJobs.Add(GameContext.jobManager.addDelayed((int)(expressiveness * i * 200f), delegate()
					{
						TweenManager.startTween(rotateTween);
						TweenManager.startTween(starTweenX);
						TweenManager.startTween(starTweenY);
						TweenManager.startTween(scaleTween);
					}, "startStarTweenJob" + i, false, 0));
				}
				else
				{
					myStars[i].setActive(false);
				}
			}

			var levelObject = LevelObject.getLevelObject();
			if (levelObject != null)
			{
				// Listeners are cleared because initialize runs on every win; otherwise the
				// handlers would stack up. If there is no level object, the button keeps its
				// earlier listeners and action.
				myNextButton.removeAllListeners();
				// On the last level or beyond, there is no map action; the button opens the
				// authors window, whose back button goes to the menu. On any other level it
				// returns to the map.
				if (levelObject.getLevelNum() >= GameRules.getTotalLevelsCount())
				{
					myNextButton.BUTTON_ACTION = string.Empty;
					myNextButton.addListener(delegate(NIButtonBaseMesh btn) {
						hideNow();
						DraculaBootManager.openAuthorsWindow().setBackButtonAction("GOTO_MENU");
					});
				}
				else
				{
					myNextButton.BUTTON_ACTION = "GOTO_MAP";
					myNextButton.addListener(delegate(NIButtonBaseMesh btn) {
						hideNow();
					});
				}
			}
		}

		public override void showNow()
		{
			GameContext.windowManager
				.openWithFog(this,
					delegate
					{
						// The delegate given to openWithFog registers this popup with the window
						// manager as a System window.
						GameContext.windowManager.addWindow(this, WindowType.System);
					},
					null);
		}

		protected override void onHide()
		{
			cancelJobsAndTweens();
		}

		private void cancelJobsAndTweens()
		{
			// Jobs are removed before the tweens are destroyed, so a job that has not fired yet
			// cannot start a destroyed tween.
			for (var i = 0; i < myJobs.Count; ++i) GameContext.jobManager.removeJob(myJobs[i]);
			myJobs.Clear();

			for (var i = 0; i < myTweens.Count; ++i)
			{
				if (myTweens[i] != null)
				{
					myTweens[i].stop(false);
					myTweens[i].destroy(false);
				}
			}
			myTweens.Clear();
		}
	}
}
