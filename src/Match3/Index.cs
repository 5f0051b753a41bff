namespace Match3 {
    /// <summary>
    /// A cell position: i is the column, j the row (0 at the top).
    /// </summary>
    public class Index {
        public int i;
        public int j;

        public Index() {
        }

        public Index(int i, int j) {
            this.i = i;
            this.j = j;
        }

        public Index Clone() {
            return new Index(i, j);
        }

        public void CopyTo(Index dst, int di, int dj) {
            dst.i = i + di;
            dst.j = j + dj;
        }

        public void FromItr(int itr, int cols) {
            i = itr % cols;
            j = itr / cols;
        }
    }
}
