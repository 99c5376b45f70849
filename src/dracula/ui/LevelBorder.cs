/*
 * Pins two border meshes to the left and right camera edges. The meshes are found by child name on
 * creation. Each border is placed so that its outer side touches the visible edge.
 */
using Gameplay;
using ni.game.based;
using ni.ui;
using UnityEngine;

namespace dracula.ui
{
    public class LevelBorder : UIWindowBase
    {
        private MeshAnimatorObject myBorderLeft;
        private MeshAnimatorObject myBorderRight;
        
        protected override void onCreated( )
        {
            myBorderLeft = getChildByName<MeshAnimatorObject>("BorderLeft");
            myBorderRight = getChildByName<MeshAnimatorObject>("BorderRight");
        }

        /// <summary>
        /// Each centre is the edge plus or minus half the current frame width, e.g. minX -5 and
        /// width 2 gives x -4. Must run after onCreated has found both borders.
        /// </summary>
        public void fitToWidth()
        {
            myBorderLeft.transform.localPosition = PositionHelper.changePositionX(myBorderLeft.transform.localPosition,
                ni.camera.CameraUtils.getMinX() + myBorderLeft.myMeshAnimator.calculateFrameAABB().size.x / 2.0f
            );
            myBorderRight.transform.localPosition = PositionHelper.changePositionX(myBorderRight.transform.localPosition,
                ni.camera.CameraUtils.getMaxX() - myBorderRight.myMeshAnimator.calculateFrameAABB().size.x / 2.0f
            );
        }
    }
}
