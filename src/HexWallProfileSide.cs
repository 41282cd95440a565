/*
 * An asset type, creatable from the asset menu, that adds nothing to HexWallProfileBase.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Garnetra Games/Walls/Hex Wall Profile Side")]
public class HexWallProfileSide : HexWallProfileBase {
}
