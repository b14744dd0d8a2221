/*
 * Maps a model string to the first MxType, in Enum.GetValues order, whose name occurs anywhere in
 * it, ignoring case; no match throws NotImplementedException.
 */
using System;
using TriPos.PinPads.VeriFone;

namespace TriPos.PinPads.Common
{
    public static class MxTypeModelResolver
    {
        public static MxType GetMxTypeByModel(string model)
        {
            foreach (var mxTypeValue in Enum.GetValues(typeof(MxType)))
            {
                if (model.ToUpper().Contains(mxTypeValue.ToString().ToUpper()))
                {
                    return (MxType)mxTypeValue;
                }
            }

            throw new NotImplementedException("Verifone " + model + " is not supported");
        }
    }
}
