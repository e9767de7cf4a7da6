/*
 * Enumerates two movement directions, down and up, as an internal type.
 */
namespace game {
	enum BAT_MOVE_TYPE
	{
		MOVE_DOWN,MOVE_UP
	}
}
