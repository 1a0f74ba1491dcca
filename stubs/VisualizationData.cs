// Stand-in for XNA's Media.VisualizationData and MediaPlayer.GetVisualizationData: MonoGame has no
// music spectrum, so the data stays at rest (256 frequencies and samples, all zero).
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Media
{
    public class VisualizationData
    {
        public ReadOnlyCollection<float> Frequencies { get; } = new ReadOnlyCollection<float>(new float[256]);
        public ReadOnlyCollection<float> Samples { get; } = new ReadOnlyCollection<float>(new float[256]);
    }

    public static class MediaPlayerVisualization
    {
        extension(MediaPlayer)
        {
            public static void GetVisualizationData(VisualizationData data)
            {
            }
        }
    }
}
