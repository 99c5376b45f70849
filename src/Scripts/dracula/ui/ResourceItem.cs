/*
 * Runs a pooled HUD chip that shows an icon, a value text, and optionally a progress circle, a
 * crosshair and a blue balloon. Instances are pooled in a static table of stacks keyed by icon
 * name: getOrCreate pops a matching item or loads a new one from the window file, and free pushes
 * the item back after hiding its extras and stopping their tweens and the progress job. Every
 * change to the value or progress calls resize and then setPosition. resize widens the background
 * to fit the text, plus the circle when shown, and repositions the circle and crosshair.
 * setPosition then shifts the background left by half its width.
 */
using Gameplay;
using ni.collections;
using ni.entities;
using ni.game.based;
using ni.game.based.text;
using ni.timing;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;

namespace dracula.ui
{
	public class ResourceItem : UIWindowBase
	{
		/// <summary>
		/// Keyed by icon name because the icon mesh is set only when an item is first created, so a
		/// reused item must already carry the requested icon.
		/// </summary>
		private static LookupTable<Str, Stack<ResourceItem>> myResourceItemsPool = new LookupTable<Str, Stack<ResourceItem>>();

		private static readonly Str str_ResourceItemPath = Str.create("Data/Windows/ResourceItem");

		private Str myVarName;
		private Multiline myBackground;
		private MeshAnimatorObject myIcon;
		private Vector3 myIconOriginalPosition;
		private MeshAnimatorObject myProgressCircle;
		private float myProgressCircleWidth;
		private Vector3 myProgressCircleOriginalPosition;
		private TextObjectTMP myValue;
		private Vector3 myValueOriginalPosition;
		private MeshAnimatorObject myCrosshair;
		private Tween myCrosshairShowTween;
		private Vector3 myCrosshairOriginalScale;
		private Multiline myBlueBalloon;
		private TextObjectTMP myBlueBalloonText;
		private const float blueBalloonTweenDuration = 0.35f;
		private Tween myBlueBalloonShowTweenZoom;
		private Vector3 myBlueBalloonOriginalScale;
		private Tween myBlueBalloonShowTweenRotation;
		private Quaternion myBlueBalloonOriginalRotation;

		private JobHandle myProgressJob;

		protected override void onCreated()
		{
			base.onCreated();
			myBackground = getChildByName<Multiline>("ResourceItemBackground");
			myIcon = getChildByName<MeshAnimatorObject>("Icon");
			myProgressCircle = getChildByName<MeshAnimatorObject>("ProgressCircle");
			// Measured before the circle is hidden on the next line; resize uses this width
			// whether or not the circle is shown.
			myProgressCircleWidth = myProgressCircle.getAABBSize().x;
			myProgressCircleOriginalPosition = myProgressCircle.transform.localPosition;
			myProgressCircle.setActive(false);
			myIconOriginalPosition = myIcon.transform.localPosition;
			myValue = getChildByName<TextObjectTMP>("ValueText");
			myValueOriginalPosition = myValue.transform.localPosition;

			myCrosshair = getChildByName<MeshAnimatorObject>("Crosshair");
			myCrosshairOriginalScale = myCrosshair.transform.localScale;
			myCrosshair.setActive(false);

			myBlueBalloon = getChildByName<Multiline>("BlueBalloon");
			myBlueBalloonOriginalScale = myBlueBalloon.transform.localScale;
			myBlueBalloonOriginalRotation = myBlueBalloon.transform.localRotation;
			myBlueBalloon.setActive(false);
			myBlueBalloonText = getChildByName<TextObjectTMP>("BlueBalloonText");
		}

		public static ResourceItem getOrCreate(Str iconName, Str varName)
		{
			var resourceItemStack = getResourceItemStack(iconName);
			if (resourceItemStack.Count == 0)
			{
				// Only new items load the layout and set the icon; pooled items already have both.
				var resourceItem = GameContext.windowManager.createAsControl<ResourceItem>("ResourceItem");
				resourceItem.loadFromFile(str_ResourceItemPath);
				resourceItem.myIcon.setMesh(iconName);
				resourceItem.myVarName = varName;
				return resourceItem;
			}
			var pooledItem = resourceItemStack.Pop();
			// The variable name is the only thing rebound on reuse; the value text stays as it was
			// until setValue is called.
			pooledItem.myVarName = varName;
			return pooledItem;
		}

		public void free()
		{
			// The item is pushed under its own icon name, so getOrCreate with the same icon can
			// pop it again.
			getResourceItemStack(getIconName()).Push(this);
			setActive(false);
			myCrosshair.setActive(false);
			TweenManager.killTween(myCrosshairShowTween);
			myBlueBalloon.setActive(false);
			TweenManager.killTween(myBlueBalloonShowTweenZoom);
			myProgressCircle.setActive(false);
			// Removing the poll job stops a pooled item from updating its circle from its previous
			// owner's getter.
			GameContext.jobManager.removeJob(myProgressJob);
		}

		private static Stack<ResourceItem> getResourceItemStack(Str iconName)
		{
			var resourceItemStack = myResourceItemsPool.get(iconName);
			if (resourceItemStack == null)
			{
				resourceItemStack = new Stack<ResourceItem>();
				myResourceItemsPool.set(iconName, resourceItemStack);
			}
			return resourceItemStack;
		}

		public void setValue(string value)
		{
			myValue.setText(value);
			resize();
			setPosition();
		}

		public void showProgressCircle()
		{
			myProgressCircle.setActive(true);
			resize();
			setPosition();
		}

		public bool isProgressCircleActive()
		{
			return myProgressCircle != null && myProgressCircle.isActive();
		}

		public void setProgressCircleValue(float currentProgress)
		{
			// Progress is mapped to frames 0 to 8: 0 gives frame 0, 1 gives frame 8, and 0.4 gives
			// 3.2, which rounds to 3.
			myProgressCircle.setFrame((int)System.Math.Round(8f * currentProgress));
			resize();
			setPosition();
		}

		public void initializeProgressCircle(FloatGetter valueGetter)
		{
			// A null getter leaves the existing job and circle as they are.
			if (valueGetter != null) {
				// The old job is removed first so a second call does not leave two jobs writing
				// the frame.
				GameContext.jobManager.removeJob(myProgressJob);
				myProgressJob = GameContext.jobManager.addDelayed(50, delegate() {
					setProgressCircleValue(valueGetter());
				}, "ProgressJob", true, 0);
				showProgressCircle();
			}
		}

		public Str getIconName()
		{
			return myIcon.getResName();
		}

		public Str getVarName()
		{
			return myVarName;
		}

		public float getWidth()
		{
			return myBackground.getWindowWidth();
		}

		public void showCross(bool isVisible)
		{
			if (isVisible)
			{
				// The tween is created on the first show and restarted on later shows. The scale
				// is reset to its original value so each show starts from the same size.
				if (myCrosshairShowTween == null) myCrosshairShowTween = TweenFactory.scale(myCrosshair.transform, false, 0.5f);
				myCrosshairShowTween.restart();
				myCrosshair.transform.localScale = myCrosshairOriginalScale;
				TweenManager.startTween(myCrosshairShowTween);
			}
			else
			{
				TweenManager.killTween(myCrosshairShowTween);
			}
			myCrosshair.setActive(isVisible);
		}

		public void setBlueBalloonText(string text)
		{
			myBlueBalloonText.setTextAsIs(text);
			myBlueBalloon.setPartWidth(2, myBlueBalloonText.getTextWidth());
			myBlueBalloon.applyModifications();
		}

		public void showBlueBalloon(bool isVisible)
		{
			if (isVisible)
			{
				// The zoom tween is built lazily like the crosshair tween, and the scale is reset
				// before each start.
				if (myBlueBalloonShowTweenZoom == null) myBlueBalloonShowTweenZoom = TweenFactory.scale(myBlueBalloon.transform, false, blueBalloonTweenDuration);
				myBlueBalloonShowTweenZoom.restart();
				myBlueBalloon.transform.localScale = myBlueBalloonOriginalScale;
				TweenManager.startTween(myBlueBalloonShowTweenZoom);

				if (myBlueBalloonShowTweenRotation == null)
				{
					Vector3 rotation = myBlueBalloon.transform.localRotation.eulerAngles;
					// Turns the balloon from 10 degrees past its z rotation back to that rotation.
					// It is built from the rotation at the first show, and the original rotation
					// is restored before each restart.
					myBlueBalloonShowTweenRotation = TweenFactory.rotate(myBlueBalloon, rotation.z + 10f, rotation.z, blueBalloonTweenDuration, null);
				}
				myBlueBalloonShowTweenRotation.restart();
				myBlueBalloon.transform.localRotation = myBlueBalloonOriginalRotation;
				TweenManager.startTween(myBlueBalloonShowTweenRotation);
			}
			else
			{
				TweenManager.killTween(myBlueBalloonShowTweenZoom);
				TweenManager.killTween(myBlueBalloonShowTweenRotation);
			}
			myBlueBalloon.setActive(isVisible);
		}

		private void resize()
		{
			var width = myValue.getTextWidth();

			var totalWidth = width;
			// With the circle shown, the background grows by the circle's width less 0.03.
			if (myProgressCircle.isActive()) totalWidth += myProgressCircleWidth - 0.03f;

			myBackground.setPartWidth(2, totalWidth);
			myBackground.applyModifications();

			// The circle sits just after the text: with value x 0.2, text width 1.0 and circle
			// width 0.4, x = 0.2 + 1.0 + 0.2 + 0.05 = 1.45, rounded to two digits.
			myProgressCircle.transform.localPosition = new Vector3(
				NIMathUtils.roundXdigits(myValueOriginalPosition.x + width + myProgressCircleWidth / 2 + 0.05f, 2),
				myProgressCircleOriginalPosition.y,
				myProgressCircleOriginalPosition.z
			);

			// The icon and value are reset in both the data component and the transform so the two
			// stay in step.
			myIcon.TransformDataComponent.setLocalPosition(myIconOriginalPosition);
			myIcon.transform.localPosition = myIconOriginalPosition;
			myValue.TransformDataComponent.setLocalPosition(myValueOriginalPosition);
			myValue.transform.localPosition = myValueOriginalPosition;

			var crossPos = myCrosshair.transform.localPosition;
			// The crosshair is centred on the background, at half its width, rounded to two
			// digits.
			var crosshairLocalPosition = new Vector3(
				NIMathUtils.roundXdigits(myBackground.getWindowWidth() / 2, 2),
				crossPos.y,
				crossPos.z
			);
			myCrosshair.TransformDataComponent.setLocalPosition(crosshairLocalPosition);
			myCrosshair.transform.localPosition = crosshairLocalPosition;
		}

		private void setPosition()
		{
			// Shifts the background left by half its width; for example, a width of 3 puts it at x
			// = -1.5.
			var slideX = -myBackground.getWindowWidth() / 2;
			myBackground.TransformDataComponent.localX = slideX;
			var localPosition = myBackground.transform.localPosition;
			myBackground.transform.localPosition = new Vector3(slideX, localPosition.y, localPosition.z);
		}
	}
}
