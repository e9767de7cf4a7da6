/*
 * Enumerates five relative directions: top, bottom, left, right and above.
 */
namespace Majong{
	public enum SIDE {
		TOP,BOTTOM,LEFT,RIGHT,ABOVE
	}
}
