// Stand-in for the liquid-wobble shader driver script: only its `enabled` flag is used by the game.
using UnityEngine;

public class WobbleLiquid : MonoBehaviour
{
}
