/*
 * A serializable enum with one prize kind, Gem, set explicitly to zero.
 */
using System;

[Serializable]
public enum PrizeType { Gem = 0 }
