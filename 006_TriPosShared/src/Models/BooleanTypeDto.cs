/*
 * Three-state boolean in which Null is -1 with an empty code string. False and True follow as 0
 * and 1, with codes "0" and "1". The enum's default value 0 is therefore False, not Null.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    public enum BooleanTypeDto
    {
        [TriPosValue("", Description = "Boolean type null")]
        Null = -1,

        [TriPosValue("0", Description = "Boolean type false")]
        False,

        [TriPosValue("1", Description = "Boolean type true")]
        True
    }
}
