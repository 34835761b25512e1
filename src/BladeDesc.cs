//---------------------------------------------------------------------------------

// what the stage gives a blade: pivot, length along the angle (degrees, 0 right, 90 down),
// thickness, range (px or degrees, degrees a second for a clockwork), linked blade and layer
public class BladeDesc
{
	public VectF mPos;
	public float mW;
	public float mH;
	public float mAngle;
	public float mRange;
	public ushort mLink;
	public RenderLayer mLayer;
}
