/*
 * Dialog window for briefings: initialize reads a DialogFrame and sets the background, shows and
 * places left and right characters flush with the back screen edges, and moves a shared text box
 * to the speaking side. The left speaker's text wins when both sides have text, and with no text
 * the box is hidden. The box moves to a fixed x for each side, sliding by tween on every frame
 * after the first and snapping on the first. Only one box tween exists at a time, and it is torn
 * down on destroy or by destroyTweens.
 */
using ni.ui;
using ni.game.briefings;
using ni.utils.str;
using UnityEngine;
using ni.game.based;
using ni.game.based.text;
using ni.utils;
using Gameplay;

namespace dracula.ui
{
    public class DraculaDialogWindow : BaseDialogWindow
    {
        private MeshAnimatorObject myBackScreen;
        private MeshAnimatorObject myLeftCharacter;
        private MeshAnimatorObject myRightCharacter;
        private TextObjectTMP myDialogText;
        private Multiline myTextBox;

        private Tween myTextBoxTween;

        /// <summary>
        /// Fixed world x for the text box: rightBoxX is used for left-side text and leftBoxX for
        /// right-side text.
        /// </summary>
        const float rightBoxX = -6.13f;
        const float leftBoxX = -4.25f;

        protected override void onCreated()
        {
            base.onCreated();

            // The fog sprite is hidden once at creation.
            getChildByName<BaseObject>("FogSprite").setActive(false);
            myBackScreen = getChildByName<MeshAnimatorObject>("BackScreen");
            myLeftCharacter = getChildByName<MeshAnimatorObject>("Character0");
            myRightCharacter = getChildByName<MeshAnimatorObject>("Character1");
            myDialogText = getChildByName<TextObjectTMP>("DialogText");
            myTextBox = getChildByName<Multiline>("TextBox");

            addDestroyHandler(()=> { destroyTextBoxTween();}, null);
        }

        private void destroyTextBoxTween()
        {
            if (myTextBoxTween != null)
            {
                myTextBoxTween.setEnable(false);
                myTextBoxTween.destroy(false);
            }
        }

        public override void initialize(DialogFrame frame)
        {
            // An empty background resource keeps whatever mesh the back screen already has.
            if (!Str.isNullOrEmpty(frame.myBackgroundRes))
            {
                setBackRes(frame.myBackgroundRes);
            }

            if (!Str.isNullOrEmpty(frame.myLeftRes))
            {
                setLeftCharacterRes(frame.myLeftRes);
                setLeftCharacterActive(true);
                Vector3 pos = myLeftCharacter.transform.localPosition;
                float width = myLeftCharacter.getAABBSize().x;
                // Puts the character's left edge on the back screen's left edge, e.g. screen width
                // 20 and character width 4 gives x = 2 - 10 = -8.
                myLeftCharacter.transform.localPosition = new Vector3(width / 2 - myBackScreen.getBoundsSize().x / 2, pos.y, pos.z);
            }
            else
            {
                setLeftCharacterActive(false);
            }

            if (!Str.isNullOrEmpty(frame.myRightRes))
            {
                setRightCharacterRes(frame.myRightRes);
                setRightCharacterActive(true);
                Vector3 pos = myRightCharacter.transform.localPosition;
                float width = myRightCharacter.getAABBSize().x;
                // Mirror of the left case: screen width 20 and character width 4 gives x = 10 - 2
                // = 8, right edges aligned.
                myRightCharacter.transform.localPosition = new Vector3(myBackScreen.getBoundsSize().x / 2 - width / 2, pos.y, pos.z);
            }
            else
            {
                setRightCharacterActive(false);
            }

            if (!string.IsNullOrEmpty(frame.myLeftText))
            {
                // The tween is used only after the first frame, so the first line of a dialog
                // places the box at once and later lines slide it.
                setLeftCharacterText(frame.myLeftText, currentDialog.getCurrentFrame() > 0);
            }
            else if (!string.IsNullOrEmpty(frame.myRightText))
            {
                setRightCharacterText(frame.myRightText, currentDialog.getCurrentFrame() > 0);
            }
            else
            {
                setTextBoxActive(false);
            }
        }

        public void setBackRes(Str resName)
        {
            myBackScreen.setMesh(resName);
        }

        private void setLeftCharacterRes(Str resName)
        {
            myLeftCharacter.setMesh(resName);
        }

        private void setRightCharacterRes(Str resName)
        {
            myRightCharacter.setMesh(resName);
        }

        public void setLeftCharacterActive(bool isActive)
        {
            myLeftCharacter.setActive(isActive);
        }

        public void setRightCharacterActive(bool isActive)
        {
            myRightCharacter.setActive(isActive);
        }

        public void setLeftCharacterText(string text, bool useTween)
        {
            // The localized string is formatted with getDracula as its {0} argument before being
            // shown unchanged.
            myDialogText.setTextAsIs(string.Format(GameContext.TranslationManager.getLocalizedString(text), GameContext.TranslationManager.getDracula()));
            // The previous slide is disabled and destroyed first so two position tweens never move
            // the box at once.
            destroyTextBoxTween();
            if(useTween)
            {
                // The tween keeps the box's current world y and z and changes only x, over 0.4.
                myTextBoxTween = TweenFactory.createPosition(myTextBox.transform, new Vector3(rightBoxX, myTextBox.transform.position.y, myTextBox.transform.position.z), false, 0.4f);
                myTextBoxTween.restart();
                TweenManager.startTween(myTextBoxTween);
            }
            else
            {
                // Without the tween the box jumps straight to the target x, keeping y and z.
                myTextBox.transform.position = PositionHelper.changePositionX(myTextBox.transform.position, rightBoxX);
            }
            myTextBox.setActive(true);
        }

        public void setRightCharacterText(string text, bool useTween)
        {
            // Same flow as setLeftCharacterText but targeting leftBoxX.
            myDialogText.setTextAsIs(string.Format(GameContext.TranslationManager.getLocalizedString(text), GameContext.TranslationManager.getDracula()));
            destroyTextBoxTween();
            if (useTween)
            {
                myTextBoxTween = TweenFactory.createPosition(myTextBox.transform, new Vector3(leftBoxX, myTextBox.transform.position.y, myTextBox.transform.position.z), false, 0.4f);
                myTextBoxTween.restart();
                TweenManager.startTween(myTextBoxTween);
            }
            else
            {
                myTextBox.transform.position = PositionHelper.changePositionX(myTextBox.transform.position, leftBoxX);
            }
            myTextBox.setActive(true);
        }

        public void setTextBoxActive(bool isActive)
        {
            myTextBox.setActive(isActive);
        }

        public override void destroyTweens()
        {
            // Only the text box tween belongs to this window, so it is all that is destroyed.
            destroyTextBoxTween();
        }
    }
}
