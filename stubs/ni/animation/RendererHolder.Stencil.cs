// Stand-in for the ni framework's renderer holder, stencil part: the stencil mask and compare function a UI mesh is drawn with, kept on the holder.
using UnityEngine;

namespace ni.animation
{
	public partial class RendererHolder
	{
		public int StencilMask;
		public int StencilComp;
	}
}
