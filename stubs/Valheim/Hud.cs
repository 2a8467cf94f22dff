// Stand-in for Valheim's Hud: the build HUD, whose piece list shows each piece's requirements.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Hud : MonoBehaviour
{
    public static Hud instance { get; private set; }

    public int m_statusUpdates;

    private void Awake()
    {
        instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePieceBuildStatus(Piece piece, Player player)
    {
        m_statusUpdates++;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePieceBuildStatusAll(List<Piece> pieces, Player player)
    {
        foreach (Piece piece in pieces) UpdatePieceBuildStatus(piece, player);
    }
}
