/*
 * Gives a mesh button a looping pulse on a renderer float, rising from 0 to 0.6 over 0.75 and
 * falling back over 0.5. The pulse starts only while the button is up. Stopping it also forces the
 * brightness back to zero.
 */
using ni.game.based.ui;
using UnityEngine;
using Gameplay;
using Timing;


namespace dracula.ui
{
    public class CompleteCraftButton : NIButtonMesh
    {
        /// <summary>
        /// Built once in onCreated, so startBlinking and stopBlinking always act on this same
        /// sequence.
        /// </summary>
        private Tween myTweenChain;
        
        protected override void onCreated()
        {
            base.onCreated();

            Tween tweenBlinkIn = TweenFactory.createFloat(myMeshAnimator.rendererHolder, false, 0.0f, 0.6f
                , 0.75f, Ease.setSmoothInside);
            Tween tweenBlinkOut = TweenFactory.createFloat(myMeshAnimator.rendererHolder, false, 0.6f, 0.0f
                , 0.5f, null);
            // Fade-in then fade-out, looped, so one start keeps the pulse running until
            // stopBlinking.
            myTweenChain = new TweenSequence(new Tween[] { tweenBlinkIn, tweenBlinkOut }, false).setLooped(true);
        }

        public void startBlinking()
        {
            // A pressed or otherwise non-up button is left without a pulse.
            if (getCurrentState() == NIButtonStates.up)
            {
                TweenManager.startBlinkingTweenForever(myTweenChain);
            }
        }

        public void stopBlinking()
        {
            TweenManager.stopBlinkingTweenForever(myTweenChain);
            // Stopping freezes the renderer at whatever value the pulse reached, so brightness is
            // reset explicitly.
            resetLightness();
        }

        public void resetLightness()
        {
            Vector4 hsba = myMeshAnimator.rendererHolder.getHSBA();
            // Hue, saturation and alpha are kept; only the third HSBA component is set to 0.
            myMeshAnimator.rendererHolder.setHSBA(new Vector4(hsba.x, hsba.y, 0.0f, hsba.w));
        }
    }
}
