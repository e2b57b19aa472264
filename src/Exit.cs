/*
 * Marks the level's end: each collision check compares the exit tile with the player's tile, and
 * when they match it lights the altar glow and flame particles and tells the controller the level
 * is complete. The player also counts as arrived when standing one tile to the right of the exit.
 */
using UnityEngine;

/*
 *  Exit
 * 
 *  Exit of a level that completes the level when the player reaches it.
 * 
 */
public class Exit : Entity
{
    [SerializeField] private SpriteRenderer m_alterLight;
    [SerializeField] private SpriteAnimation m_lightParticles;
    [SerializeField] private SpriteAnimation[] m_flameParticles;

    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        // Same value as Entity.EXIT.
        id = 128;
        team = PLAYER;

        m_renderer.sortingOrder = 106;
        // The altar light sits one sorting step behind the exit sprite and stays hidden until the
        // finish animation runs.
        m_alterLight.sortingOrder = 105;
        m_alterLight.enabled = false;
        indestructible = true;
    }

    public override void checkCollision( bool init = false )
    {
        if( position.Equals( m_controller.player.position )
            || position.Equals( ( m_controller.player.position + Vector2.left ) ) )
        {
            playFinishAnimation();
            m_controller.levelComplete();
        }
    }

    // Play shader and particle animations
    private void playFinishAnimation()
    {
        m_alterLight.enabled = true;
        m_lightParticles.gameObject.SetActive( true );
        for( int i = 0; i < m_flameParticles.Length; ++i )
        {
            GameObject l_go = m_flameParticles[i].gameObject;
            SpriteRenderer l_spriteRenderer = l_go.GetComponent<SpriteRenderer>();
            l_spriteRenderer.sortingOrder = m_renderer.sortingOrder + 1;
            l_go.SetActive( true );
        }
    }
}
