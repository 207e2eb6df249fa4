/*
 * Stores a start and a length, set in the constructor; X reads back the start, Y the length.
 */
namespace CodeParsing
{
    internal sealed class Point
    {
        private int start;
        private int length;

        public Point(int start, int length)
        {
            this.start = start;
            this.length = length;
        }

        public int X
        {
            get { return start; }
        }

        public int Y
        {
            get { return length; }
        }
    }
}
