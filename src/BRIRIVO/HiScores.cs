/*
 * A serializable value holding a top score list, a friends' score list and a Records value.
 */
using System;
using System.Collections.Generic;
using FENVOLOR;

namespace BRIRIVO
{
    [Serializable]
    public struct HiScores
    {
        public List<Score> TopScores;
        public List<Score> TopFriendScores;
        public Records Records;
    }
}
