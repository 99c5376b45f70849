/*
 * Runs the top HUD panel: resource counts, a worker count with a global total, a draining
 * level-time bar, the level name and a pause button. onCreated wires the events. Level completion
 * stops the bar updates, pause and level-loaded events toggle the pause button and
 * LevelManager.InLevel, level unload stops the blink and resets the bar color, and darken events
 * recolor the level name. initialize creates one ResourceAmountUpdater per resource variable,
 * sizes the bar from the level's max time, starts a 250 ms update job while the time limit runs,
 * and writes the level text. Resource icon pulses share one tween per variable name.
 */
using System.Collections.Generic;
using Gameplay;
using ni.animation;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.manuscript.expressions.functions;
using ni.timing;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Timing;

namespace dracula.ui
{
	public class LevelStatusPanel : UIWindowBase
	{
		//======================
		// PRIVATE VARS
		//======================
		private List<CalcVarBase> myVariables;
		/// <summary>
		/// The "/N" suffix for the workers text. It stays empty until onGlobalWorkersChanged sets
		/// it.
		/// </summary>
		private string globalWorkers = "";
		
		/// <summary>
		/// Set by the ResourceAmountUpdater whose variable is named "workers"; it stays null if no
		/// such variable exists.
		/// </summary>
		private TextObjectTMP myWorkersTextObject;
		
		private NIProgressbarMesh myTimeProgressBar;
		
		
		private List<ResourceAmountUpdater> myListeners = new List<ResourceAmountUpdater>(0);
		
		/// <summary>
		/// One scale tween per variable name, created on the first change and restarted on every
		/// later change.
		/// </summary>
		private readonly Dictionary<Str, Tween> myResourceTweens = new Dictionary<Str, Tween>();
		
		/// <summary>
		/// Created lazily when time runs low and reused afterwards. It is killed on level unload.
		/// </summary>
		private Tween myTimeProgressBarBlinkingTween;
		
		//======================
		// STATIC VARS
		//======================
		private static readonly Str str_levelNumberKey = Str.create("%level_number%");
		
		private static readonly Str strResource = Str.create("resource");
		private static readonly Str strLevelTime = Str.create("levelTime");
		
		private DraculaLevel myLevel;
		private JobHandle myTimeProgressbarUpdateJob;
		
		private NIButtonMesh myPauseButton;

		protected override void onCreated()
		{
			base.onCreated();
			
			myTimeProgressBar = getChildByName<NIProgressbarMesh>("TimeProgressBar");
			
			clearHoverCollider();
			
			// The returned holder is not stored.
			GameContext.eventsManager.registerListener<TriggerCompletedEvent>(delegate(TriggerCompletedEvent evt)
			{
				if (evt.TRIGGER_ACTION == "levelCompleted")
				{
					cancelTimeProgressbarUpdateJob();
				}
			});

			myPauseButton = getChildByName<NIButtonMesh>("PauseButton");
			myPauseButton.addListener(btn =>
			{
				// The button is disabled only if the pause menu actually opened. It is enabled
				// again by a PauseWindowEvent reporting the menu closed, or by LevelLoadedEvent.
				if (GameContext.getBootManager().openPauseMenu())
				{
					myPauseButton.setEnabled(false);
					LevelManager.InLevel = false;
				}
			});
			
			listenEvents<LevelLoadedEvent>(delegate(LevelLoadedEvent evt)
			{
				myPauseButton.setEnabled(true);
			});
			
			listenEvents<PauseWindowEvent>(delegate(PauseWindowEvent evt)
			{
				// Mirrors the pause window: while it is open, the button is disabled and InLevel
				// is false.
				myPauseButton.setEnabled(!evt.isOpen);
				LevelManager.InLevel = !evt.isOpen;
			});
			
			listenEvents<LevelUnLoadedEvent>(delegate
			{
				if (myTimeProgressBarBlinkingTween != null)
				{
					TweenManager.killTween(myTimeProgressBarBlinkingTween);
				}
				
				if (myTimeProgressBar != null)
				{
					// Restores the default tint in place of the fixed HSBA set in initialize.
					myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
					myTimeProgressBar.myMeshAnimator.rendererHolder.updateShader();
				}
            });
			
			listenEvents<DarkenEvent>(delegate (DarkenEvent evt)
			{
				setLevelNumberText(evt.isDarken);
			});
        }

		public void onGlobalWorkersChanged(CalcVarBase calcVar, System.IComparable oldValue, System.IComparable newValue)
		{
			// Combines the variable's current value with the new total. A value of 3 and a
			// newValue of 10 give "3/10".
			globalWorkers = "/" + newValue;
			myWorkersTextObject.setTextAsIs(calcVar.getValue().ToString() + globalWorkers);
		}

		public void cancelTimeProgressbarUpdateJob()
		{
			if (myTimeProgressbarUpdateJob != null)
			{
				GameContext.jobManager.removeJob(myTimeProgressbarUpdateJob);
			}
		}

		public void initialize()
		{
			myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(0f, 0f, 0f, 1f));
			
			myVariables = GameContext.gameVariableRegistry.getVariables(strResource);
			for (int i = 0; i < myVariables.Count; i++)
			{
				// Children are found by the variable's name: a variable named wood uses the text
				// child "wood" and the icon "woodIcon".
				this.myListeners.Add(new ResourceAmountUpdater(this, myVariables[i],
					getChildByName<TextObjectTMP>(myVariables[i].getName().String),
					getChildByName<MeshAnimatorObject>(myVariables[i].getName().String + "Icon")));
			}
			
			myLevel = LevelObject.getLevelObject() as DraculaLevel;

			if (myTimeProgressBar != null && myLevel != null)
			{
				myTimeProgressBar.setMinValue(0);
				// The bar's range exceeds the level's max time by this factor. A max time of 130
				// gives a range of 0 to about 150.
				myTimeProgressBar.setMaxValue(myLevel.getLevelMaxTime() * 1.1538461f);

				// The bar starts full and drains as levelTime grows.
				myTimeProgressBar.setValue(myTimeProgressBar.getMaxValue());
			}

			cancelTimeProgressbarUpdateJob();
			if (GameContext.isTimeLimitStarted())
			{
				myTimeProgressbarUpdateJob = GameContext.jobManager.addDelayed(250, delegate
				{
					if (myLevel != null && myTimeProgressBar != null)
					{
						// Remaining value is the bar max minus elapsed levelTime. With a max of
						// 150 and a levelTime of 141 this is 9.
						float time = myTimeProgressBar.getMaxValue() - TypeConvert.asFloat(GameContext.gameVariableRegistry.getVariable(strLevelTime).getValue());
						// The threshold is about 6.7% of the max, about 10 for 150. Once reached,
						// the job cancels itself and starts a looping alpha blink, and this last
						// value is still written below.
						if (time <= 0.066666f * myTimeProgressBar.getMaxValue())
						{
							cancelTimeProgressbarUpdateJob();
                            if (myTimeProgressBarBlinkingTween == null)
							{
								myTimeProgressBarBlinkingTween = new TweenSequence(TweenFactory.alphaTween(myTimeProgressBar.myMeshAnimator, false, 1f, 0f, 1f, null), false).setLooped(true);
							}
							
							myTimeProgressBarBlinkingTween.restart();
							TweenManager.startTween(myTimeProgressBarBlinkingTween);
						}
						
						myTimeProgressBar.setValue(time, false);
					}
				}, "TimeProgressbarUpdateJob", true);
			}
			
			setLevelNumberText();
		}

		/// <summary>
		/// Inserts the level name, behind one color tag when darkened and another otherwise, into
		/// the localized level-number format.
		/// </summary>
		public void setLevelNumberText(bool isGrayscaled = false)
		{
			if (myLevel != null)
			{
				if (isGrayscaled)
				{
					setTextAsIs("LevelNumberText", string.Format(GameContext.TranslationManager.getLocalizedString(str_levelNumberKey), "<color=#CFCFCF>" + myLevel.getLevelName()));
				}
				else
				{
                    setTextAsIs("LevelNumberText", string.Format(GameContext.TranslationManager.getLocalizedString(str_levelNumberKey), "<color=#C1E056>" + myLevel.getLevelName()));
                }
			}
		}

		//======================
		// NESTED CLASSES
		//======================

		private class ResourceAmountUpdater
		{
			/// <summary>
			/// Keeps one resource's text and icon in step with its variable. It subscribes in the
			/// constructor and does not unsubscribe in the code shown here.
			/// </summary>
			private readonly TextObjectTMP myTextObject;
			
			private readonly Str varName;
			
			private readonly LevelStatusPanel myPanel;

			private readonly MeshAnimatorObject myIcon;

			//======================
			// CONSTRUCTORS
			//======================

			public ResourceAmountUpdater(LevelStatusPanel panel, CalcVarBase calcVar, TextObjectTMP textObject, MeshAnimatorObject resIcon)
			{
				this.varName = calcVar.getName();
				this.myPanel = panel;
				this.myTextObject = textObject;
				this.myIcon = resIcon;
				
				// After this call, every change to the variable runs onValueChanged.
				calcVar.addValueListener(onValueChanged);
				
				// The initial text uses digit grouping when enabled. Later updates go through
				// formatInt on the clamped value instead.
				string str = GameRules.isNumberFormattingEnabled() ? StringUtils.formatNumber(TypeConvert.asInt(calcVar.getValue()), GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_digitGroupingSymbolKey)) : calcVar.getValue().ToString();
                // For the workers variable, the panel keeps this text object and the global suffix
                // is appended. onValueChanged writes only the number, so the suffix returns only
                // when onGlobalWorkersChanged runs.
                if (varName == Str.create("workers"))
				{
					myPanel.myWorkersTextObject = this.myTextObject;
					this.myTextObject.setTextAsIs(str + myPanel.globalWorkers);
				}
				else
				{
					this.myTextObject.setTextAsIs(str);
				}
			}

			//======================
			// PRIVATE/PROTECTED METHODS
			//======================

			public void onValueChanged(CalcVarBase calcVar, float oldValue, float newValue)
			{
				if (myTextObject != null)
				{
					// Display is capped to 0..999: -5 shows 0 and 1200 shows 999.
					var amount = UnityEngine.Mathf.Clamp(TypeConvert.asInt(newValue), 0, 999);
					myTextObject.setTextAsIs(StringUtils.formatInt(amount));
				}
				
				if (myIcon != null)
				{
					Tween tween;
					// Updaters sharing a name also share one tween, so a change restarts the pulse
					// rather than stacking another.
					if (!this.myPanel.myResourceTweens.ContainsKey(this.varName))
					{
						tween = TweenFactory.scale(this.myIcon.transform, false);
						this.myPanel.myResourceTweens.Add(this.varName, tween);
					}
					else
					{
						this.myPanel.myResourceTweens.TryGetValue(varName, out tween);
					}
					
					tween.restart();
					TweenManager.startTween(tween);
				}
			}
		}
	}
}
