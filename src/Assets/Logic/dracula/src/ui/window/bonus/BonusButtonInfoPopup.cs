/*
 * Info popup with a fixed message-bar background and a single centered title line, which holds the
 * hint text set through setTexts.
 */
using ni.game.based.text;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace dracula.ui
{
    public class BonusButtonInfoPopup : InfoPopupBase
    {
        private readonly Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");
        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldNormalWhite29_UnderlayDarkBlue");
        protected override void createControls()
        {
            // Set before base.createControls so that the base setup sees the 0.48 indent.
            myHorizontalIndent = 0.48f;
            base.createControls();
            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
            myTitleHolder.Text.setAlignment(NITextAlignmentOptions.Center);
            myTitleHolder.Text.applyAlignment();

            // Four widths and four heights describe the background parts. The mesh is rebuilt and
            // its modifications applied only after both arrays change.
            myMultilineBack.myWidths = new float[] { 0.0f, 0.96f, 0.0f, 0.96f };
            myMultilineBack.myHeights = new float[] { 0.0f, 0.6f, 0.2f, 0.6f };
            myMultilineBack.buildMesh();
            myMultilineBack.applyModifications();
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            // Sets the background texture ahead of base initialize.
            initBackInfo(myBackTexture);
            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }

        /// <summary>
        /// Задать текст подсказки.
        /// </summary>
        /// <param name="text">Текст подсказки</param>
        public void setTexts(string text)
        {
            myTitleHolder.Text.setText(text);
        }

        /// <summary>
        /// Uses the multiline background's width once it exists, otherwise the base width.
        /// </summary>
        public override float getWindowWidth()
        {
            if(myMultilineBack != null)
            {
                return myMultilineBack.getWindowWidth();
            }
            return base.getWindowWidth();
        }
    }
}
