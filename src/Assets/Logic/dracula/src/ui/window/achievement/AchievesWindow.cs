/*
 * Lists every achievement in a scrolling grid with a completed/total count. Completed achievements
 * show their own icon and a checked box, and the rest show a placeholder icon. onCreated finds the
 * slider and count text, clears the slider's hover collider and calls setup once, so the list
 * reflects AchieveManager state at creation time.
 */
using Gameplay;
using ni.utils.str;
using ni.game.based.ui;
using UnityEngine;
using ni.game.based.text;
using ni.game.based;
using ni.game.achievements;
using ni.game.logic;

namespace dracula.ui
{
    public class AchievesWindow : ni.ui.UIWindowBase
    {
        /// <summary>
        /// Gap between the name and the description in each list item.
        /// </summary>
        private const float lineSpacing = 0.03f;
        // Компоненты
        NISlideAreaNew mySlider;
        TextObjectTMP myCollectedText;

        /// <summary>
        /// Icon shown for achievements not yet completed.
        /// </summary>
        private static readonly Str str_achievementsico0 = Str.create("achievementsico0");

        protected override void onCreated()
        {
            base.onCreated();
            mySlider = getChildByName<NISlideAreaNew>("NISlideAreaNew");
            mySlider.clearHoverCollider();
            myCollectedText = getChildByName<TextObjectTMP>("CollectedText");
            setup();
        }

        private void setup()
        {
            // Configures the grid's template and parameters before its setup call. That call takes
            // the achievement count and a callback that fills each item by id.
            var itemsTable = mySlider.getContentContainer();
            itemsTable.setGridItemTemplate("Data/Windows/AchievesBoxItem");
            itemsTable.setParameters(1, 0, 0, 0);
            // Перед вызовом setup настройки сетки уже должны быть заданы
            itemsTable.setup((uint)AchieveManager.getAchievesCount(), (id, item) =>
            {
                // Called for each grid item id. An id with no achievement gets placeholder text
                // and leaves the icon and checkbox untouched.
                var achieve = AchieveManager.getAchieve(id);
                var baseObject = ((BaseObject)item);
                var icon = baseObject.getChildByName<MeshAnimatorObject>("achieveLogo");
                var achieveName = baseObject.getChildByName<TextObjectTMP>("achieveName");
                var achieveDesc = baseObject.getChildByName<TextObjectTMP>("achieveDesc");
                var check = baseObject.getChildByName<NICheckboxMesh>("achieveCheckbox");

                if (achieve != null)
                {
                    achieveName.setText(achieve.getNameKey());
                    achieveDesc.setText(achieve.getDescriptionKey());

                    float nameHeight = achieveName.getTextHeight();
                    float descHeight = achieveDesc.getTextHeight();

                    // Centers the name/description pair: name y is total/2 - name/2, and
                    // description y is -name/2 - gap. For a 0.2 name and a 0.4 description, the
                    // total is 0.63, name y is 0.215 and description y is -0.13.
                    float titleHeight = nameHeight + descHeight + lineSpacing;
                    achieveName.transform.localPosition = PositionHelper.setLocalPositionY(achieveName.transform.localPosition, titleHeight / 2 - nameHeight / 2);
                    achieveDesc.transform.localPosition = new Vector3(achieveName.transform.localPosition.x, -nameHeight / 2 - lineSpacing, -0.01f);

                    if (icon != null)
                    {
                        // Completed achievements show their own icon, and others show the
                        // placeholder. The stencil fields are then set on the renderer holder
                        // before updateShader.
                        icon.setMesh(achieve.getCompleted() ? achieve.getIcon() : str_achievementsico0);
                        icon.myMeshAnimator.rendererHolder.StencilMask = 255;
                        icon.myMeshAnimator.rendererHolder.StencilComp = 3;
                        icon.myMeshAnimator.rendererHolder.updateShader();
                    }

                    if (check != null)
                    {
                        check.setChecked(achieve.getCompleted());
                    }
                }
                else
                {
                    achieveName.setTextAsIs("Achieve" + id + " is not defined");
                    achieveDesc.setTextAsIs("Achieve" + id + " is not defined");
                }
            });

            // An empty CollectedText gets the bare completed/total count. Otherwise its loaded
            // text is used as a format template for that count.
            if (string.IsNullOrEmpty(myCollectedText.getText()))
            {
                myCollectedText.setText(AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount());
            }
            else
            {
                myCollectedText.setText(string.Format(myCollectedText.getText(),
                AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount()));
            }

            // Scrolls the list back to its start.
            mySlider.setContentPosition(0);
        }

        protected override void setLogoPosition()
        {
            // Дополнительная логика, специфичная для данного окна
            DraculaUIHelper.setSmallLogoPosition(myLogo);
        }
    }
}
