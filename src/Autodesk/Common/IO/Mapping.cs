namespace Autodesk.Common.IO
{
    /// <summary>
    /// Maps a source to a destination.
    /// </summary>
    /// <typeparam name="TSource">The type of the source.</typeparam>
    /// <typeparam name="TDestination">The type of the destination.</typeparam>
    public sealed class Mapping<TSource, TDestination>
    {
        /// <summary>
        /// Constructs the Mapping.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination the source maps to.</param>
        public Mapping(TSource source, TDestination destination)
        {
            Source = source;
            Destination = destination;
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        public TSource Source { get; }

        /// <summary>
        /// Gets the destination the source maps to.
        /// </summary>
        public TDestination Destination { get; }
    }
}
