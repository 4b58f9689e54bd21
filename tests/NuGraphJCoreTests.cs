/*
 * Checks NuGraphJ core pieces: EdgeGeometry.Reverse, the layout bounding box, and the cancellation
 * check in GraphAlgorithmBase.Compute. Reverse flips control points and mirrors each link's label
 * place, and a second call restores both. CountingAlgorithm records how often Compute reaches
 * InternalCompute, which shows whether a cancelled token stops the work before it starts.
 */
using System;
using System.Linq;
using System.Threading;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Layout;
using Xunit;

namespace i2.Notebook.NuGraphJ.Tests
{
    public class NuGraphJCoreTests
    {
        /// <summary>
        /// The smallest concrete algorithm: runs over an empty HGraph and only counts its
        /// InternalCompute calls.
        /// </summary>
        private sealed class CountingAlgorithm : GraphAlgorithmBase<HGraph<string, Edge<string>>, string, Edge<string>>
        {
            /// <summary>
            /// Starts at zero and rises by one each time Compute reaches InternalCompute.
            /// </summary>
            public int Runs;

            public CountingAlgorithm(NgCancellationToken token)
                : base(new HGraph<string, Edge<string>>(false), token)
            {
            }

            protected override void InternalCompute()
            {
                Runs++;
            }
        }

        [Fact]
        public void ReverseTurnsPointsAndLabelPlacesRoundAndTwiceRestores()
        {
            EdgeGeometry eg = new EdgeGeometry();
            eg.AddControlPoint(new NgPoint(1, 2));
            eg.AddControlPoint(new NgPoint(3, 4));
            eg.AddControlPoint(new NgPoint(5, 6));
            eg.AddLink(new LinkInfo(true, 1, 30, 7, 42));

            eg.Reverse();
            Assert.Equal(new[] { 5.0, 3.0, 1.0 }, Enumerable.Range(0, 3).Select(i => eg.GetControlPoint(i).X));
            LinkInfo li = eg.Links.Single();
            // With three control points, label segment 1 maps to segment 2 and position 30 maps to
            // 100 - 30 = 70; Data (42) is kept.
            Assert.Equal(2, li.LabelSegment);
            Assert.Equal(70, li.LabelPos);
            Assert.Equal(42, li.Data);

            // A second Reverse restores the point order and the original label segment 1 and
            // position 30.
            eg.Reverse();
            Assert.Equal(new[] { 2.0, 4.0, 6.0 }, Enumerable.Range(0, 3).Select(i => eg.GetControlPoint(i).Y));
            li = eg.Links.Single();
            Assert.Equal(1, li.LabelSegment);
            Assert.Equal(30, li.LabelPos);
        }

        [Fact]
        public void BoundingBoxCoversVertexBoxesAndControlPoints()
        {
            Layout<string, Edge<string>> layout = new Layout<string, Edge<string>>();
            // An empty layout has a zero-width bounding box.
            Assert.Equal(0.0, layout.BoundingBox().Width);

            // Box from (0,10) to (20,20).
            layout.AddVertex("a", new VertexGeometry(VertexType.ReferencePointAtCentre, new NgPoint(10, 15), new NgSize(20, 10), new NgVector()));
            EdgeGeometry eg = new EdgeGeometry();
            eg.AddControlPoint(new NgPoint(50, -5));
            layout.AddEdge(new Edge<string>("a", "a"), eg);

            var box = layout.BoundingBox();
            // Worked numbers: the box spans (0,10)-(20,20) and the point is (50,-5), so X = 0, Y =
            // -5, Width = 50 and Height = 20 - (-5) = 25.
            Assert.Equal(new[] { 0.0, -5.0, 50.0, 25.0 }, new[] { box.X, box.Y, box.Width, box.Height });
        }

        [Fact]
        public void ComputeRunsUntilCancelledThenThrowsWithoutRunning()
        {
            CountingAlgorithm running = new CountingAlgorithm(NgCancellationToken.None);
            running.Compute();
            Assert.Equal(1, running.Runs);

            // The token wraps a CancellationToken that is already cancelled, so Compute throws
            // OperationCanceledException and InternalCompute never runs.
            CountingAlgorithm cancelled = new CountingAlgorithm(new NgCancellationToken(new CancellationToken(true)));
            Assert.Throws<OperationCanceledException>(() => cancelled.Compute());
            Assert.Equal(0, cancelled.Runs);
        }
    }
}
