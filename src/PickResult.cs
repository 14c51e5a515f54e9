/*
 * Declares achievement kinds and PickResult, which holds a point, an on-shape flag and three
 * vertex indices.
 */
using UnityEngine;

public enum AchivementType
{
    LikeUs,
    NoAd,
    OldPlayer,
    ManDie,
    BallCrash,
    BQ,
    Fail,
    SameFail,
    Star3,
    Test,
    SlowDown,
    Challenge,
    None
}

public struct PickResult
{
    public bool isOnShape;
    public Vector2 point;
    public int traceVertex;
    public int vertex1;
    public int vertex2;
}
