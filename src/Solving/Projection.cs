/*
 * Five named projection kinds: cabinet, cavalier, isometric, military, dimetric.
 */
namespace Weltalor.Solving
{
	public enum Projection
	{
		Cabinet,
		Cavalier,
		Isometric,
		Military,
		Dimetry,
	}
}
