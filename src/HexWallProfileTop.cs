using UnityEngine;

/// <summary>
/// Bundles a side with the side and top profiles used to build it.
/// </summary>
public struct HexWallSideBundle {
  public HexWallSide side;
  public HexWallProfileSide profile;
  public HexWallProfileTop top;

  public HexWallSideBundle(HexWallSide _side, HexWallProfileSide _profile, HexWallProfileTop _top) {
    side = _side;
    profile = _profile;
    top = _top;
  }
}

/// <summary>
/// Side and top profiles are separate asset types, so each can be created from its own menu. The
/// side profile lives in HexWallProfileSide.cs, as a script asset needs a file of its own name.
/// </summary>
[CreateAssetMenu(menuName = "Garnetra Games/Walls/Hex Wall Profile Top")]
public class HexWallProfileTop : HexWallProfileBase {
}
