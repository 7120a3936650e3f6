/*
 * Five ortho kinds, with NONE at zero so it is the enum's default value.
 */
namespace Dorlario.Ortho {
	public enum eOrthoType {
		NONE = 0,
		PC_MERGED = 1,
		PC_TILED = 2,
		PC_LSE = 3,
		SC_MERGED = 4,
	}
}
