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
/// Side and top profiles are separate asset types, so each can be created from its own menu.
/// </summary>
[CreateAssetMenu(menuName = "Garnetra Games/Walls/Hex Wall Profile Side")]
public class HexWallProfileSide : HexWallProfileBase {
}

[CreateAssetMenu(menuName = "Garnetra Games/Walls/Hex Wall Profile Top")]
public class HexWallProfileTop : HexWallProfileBase {
}
