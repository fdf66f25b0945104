/*
 * Bundles a list of pieces with a single direction, as two public fields.
 */
using System.Collections.Generic;

namespace UI
{
    public class FlickData
    {
        public List<PieceBase> List;
        public EDirection Direciton;
    }
}
