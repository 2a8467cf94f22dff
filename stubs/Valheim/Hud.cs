// Stand-in for Valheim's Hud: the build HUD, whose piece list shows each piece's requirements.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Hud : MonoBehaviour
{
    public static Hud instance { get; private set; }

    /// <summary>The selected piece's requirement rows in the build HUD.</summary>
    public readonly List<Transform> m_requirementItems = new List<Transform>();

    private void Awake()
    {
        instance = this;
        for (int i = 0; i < 4; i++) m_requirementItems.Add(InventoryGui.RequirementRow(transform));
    }

    /// <summary>In build mode, the selected piece's requirements as the HUD shows them.</summary>
    private void Update()
    {
        Player player = Player.m_localPlayer;
        Piece piece = player != null ? player.GetSelectedPiece() : null;
        for (int i = 0; i < m_requirementItems.Count; i++)
        {
            m_requirementItems[i].gameObject.SetActive(piece != null && i < piece.m_resources.Length
                && InventoryGui.SetupRequirement(m_requirementItems[i], piece.m_resources[i], player, false, 0, 1));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePieceBuildStatus(Piece piece, Player player)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePieceBuildStatusAll(List<Piece> pieces, Player player)
    {
        foreach (Piece piece in pieces) UpdatePieceBuildStatus(piece, player);
    }
}
