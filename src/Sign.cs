/*
 * Map sign that shows one of three tutorial animations while the player stands in a window near
 * it. setup picks the tutorial from the sign's own grid position. initialize hides the animator
 * and starts a coroutine that waits for the controller's player before the first check, and each
 * later checkCollision call toggles the animation by the player's position. planMove and move are
 * empty, so the sign never moves.
 */
using UnityEngine;

public class Sign : Entity {

    [SerializeField]
    private SpriteAnimation m_tutorialAnimator;
    private int m_tutorial;
    private Bounds m_tutorialBounds;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x1000;
        layer = MapController.PHYSICS_LAYER;

        m_tutorialAnimator.gameObject.SetActive(false);
        setup();

        StartCoroutine(initTutorial());
    }

    public override void planMove() { }

    public override void move() { }

    private System.Collections.IEnumerator initTutorial() {
        while (m_controller.player == null) {
            // Yields once per frame until the player exists, since checkCollision reads its
            // position.
            yield return false;
        }

        checkCollision(false);
    }

    public override void checkCollision(bool init = false) {
        Vector2 playerPos = m_controller.player.position;

        if (m_tutorial == 1) {
            // Example: a sign at (6,3) shows tut1 while the player's x is strictly between 2 and
            // 10 and y is at most 4.
            if (playerPos.x > position.x - 4 && playerPos.x < position.x + 4 && playerPos.y <= position.y + 1) {
                // The active check keeps Play from restarting the animation on every call while
                // the player stays in range.
                if (!m_tutorialAnimator.gameObject.activeSelf) {
                    m_tutorialAnimator.transform.localPosition = new Vector3(0, 2, 0);
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("tut1");
                }
            } else {
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        } else if (m_tutorial == 2) {
            if (playerPos.x >= position.x && playerPos.x <= position.x + 6 && playerPos.y <= position.y + 1) {
                if (!m_tutorialAnimator.gameObject.activeSelf) {
                    m_tutorialAnimator.transform.localPosition = new Vector3(0, 2.5f, 0);
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("tut2");
                }
            } else {
                // Reset to this offset even while hidden; the next show moves it to (0, 2.5)
                // before playing.
                m_tutorialAnimator.transform.localPosition = new Vector3(-0.6f, 2, 0);
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        } else {
            if (playerPos.x >= position.x && playerPos.x <= position.x + 3 && playerPos.y <= position.y + 5) {
                if (!m_tutorialAnimator.gameObject.activeSelf) {
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("tut3");
                }
            } else {
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        }
    }

    private void setup() {
        Debug.Log(position);
        // Exact grid positions pick the first two tutorials; every other sign uses the third.
        if (position.Equals(new Vector2(6, 3))) {
            m_tutorial = 1;
        } else if (position.Equals(new Vector2(19, 4))) {
            m_tutorial = 2;
        } else {
            m_tutorial = 3;
        }
    }

    public override void applyMeta(Meta p_meta) {
        base.applyMeta(p_meta);
        
        // Removes itself from its map layer after the base class restores its state.
        m_map.removeEntity(layer, this);
    }
}
