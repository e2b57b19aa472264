/*
 * A door entity on the player's team that occupies its own cell and the one below, and tracks
 * which side it stands open to. setDoor sets the id and animation for a direction, push changes
 * that direction and plays a sound, and getMeta and applyMeta save and restore it.
 */
using UnityEngine;

public class Door : Entity
{
	private Vector2 m_open;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		team = PLAYER;
		setRenderOrder(5);
		// Also registers the door at the cell below its position.
		m_map.addEntity(layer, this, position + Vector2.down);
	}

	public void setDoor(Vector2 p_open, bool p_init = false)
	{
		m_open = p_open;
		if (m_open.Equals(Vector2.left))
		{
			id = 8;
			// Opening left reuses the right-opening animation, mirrored by the negative x scale.
			base.transform.localScale = new Vector3(-1f, 1f, 1f);
			if (p_init)
			{
				m_animator.Play("DOOR_OPEN_RIGHT_STATIC");
			}
			else
			{
				m_animator.Play("DOOR_OPEN_RIGHT");
			}
		}
		else if (m_open.Equals(Vector2.right))
		{
			id = 16;
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			if (p_init)
			{
				m_animator.Play("DOOR_OPEN_RIGHT_STATIC");
			}
			else
			{
				m_animator.Play("DOOR_OPEN_RIGHT");
			}
		}
		else
		{
			// Any other direction, such as Vector2.zero, counts as closed.
			id = 4;
			if (p_init)
			{
				m_animator.Play("DOOR_CLOSED_STATIC");
			}
			else
			{
				m_animator.Play("DOOR_CLOSED");
			}
		}
	}

	public void push(Vector2 p_push)
	{
		// A push against the open side closes it: open left, pushed right, becomes zero.
		if (m_open.Equals(Vector2.left) && p_push.Equals(Vector2.right))
		{
			setDoor(Vector2.zero);
			SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Door/Close", m_controller.player.position, position);
		}
		else if (m_open.Equals(Vector2.right) && p_push.Equals(Vector2.left))
		{
			setDoor(Vector2.zero);
			SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Door/Close", m_controller.player.position, position);
		}
		else if (m_open.Equals(Vector2.zero))
		{
			// A closed door opens toward the push; other push directions do nothing.
			if (p_push.Equals(Vector2.left))
			{
				setDoor(Vector2.left);
				SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Door/Open", m_controller.player.position, position);
			}
			else if (p_push.Equals(Vector2.right))
			{
				setDoor(Vector2.right);
				SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Door/Open", m_controller.player.position, position);
			}
		}
	}

	public override Meta getMeta()
	{
		Meta meta = base.getMeta();
		meta.values.Add("open", m_open);
		return meta;
	}

	public override void applyMeta(Meta p_meta)
	{
		base.applyMeta(p_meta);
		m_map.addEntity(layer, this, position + Vector2.down);
		// The static animation shows the restored state without replaying the motion.
		setDoor((Vector2)p_meta.values["open"], p_init: true);
	}
}
