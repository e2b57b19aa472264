/*
 * Shows an acid tile: playAcidDrip hides all four edge overlays and starts the drip animation, and
 * AcidWalker.applyAcid then turns back on the edges that border walls.
 */
using UnityEngine;

public class AcidTile : MonoBehaviour
{
    public GameObject topTile;
    public GameObject bottomTile;
    public GameObject rightTile;
    public GameObject leftTile;

    private SpriteAnimation m_animator;

    public AcidTile()
    {
    }

    public void playAcidDrip()
    {
        m_animator = GetComponent<SpriteAnimation>();

        topTile.SetActive(false);
        bottomTile.SetActive(false);
        rightTile.SetActive(false);
        leftTile.SetActive(false);

        m_animator.Play("drip");
    }
}
