/*
 * Declares the four screen sides and the two axis orientations.
 */
namespace App {
	public enum Direction { LEFT, TOP, RIGHT, BOTTOM }
	public enum Orientation { VERTICAL, HORIZONTAL }
}
