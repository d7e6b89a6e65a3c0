/*
 * One labelled input vector; x holds entries 0 through xH.
 */
namespace SampleSet {
	public class Sample { 
		public int label;
		public int id;
		public int xH;
		public float[] x; 
	}
}
