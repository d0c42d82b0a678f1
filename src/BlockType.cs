/// <summary>
/// Lists block kinds; Crate is zero and the three tron blocks follow.
/// </summary>
public enum BlockType
{
    Crate,
    TronBlock1,
    TronBlock2,
    TronBlock3
}
