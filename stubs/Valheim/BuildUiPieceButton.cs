// Stand-in for Valheim's BuildUiPieceButton: one piece's button in the build menu, with its requirement icons.
using System.Runtime.CompilerServices;
using UnityEngine;

public class BuildUiPieceButton : MonoBehaviour
{
    public Piece m_piece;
    public bool m_canBuild;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRequirements(Player player)
    {
        m_canBuild = m_piece != null && player.HaveRequirements(m_piece, Player.RequirementMode.CanBuild);
    }
}
