/*
 * A character that follows a list of grid waypoints. setNodes places marker sprites on the cells
 * along the path and builds the cyclic route that m_index walks through. findPathDirection turns
 * the next waypoint into one step up, right, down or left. The markers are hidden when the
 * character dies, and applyMeta shows or hides them to match the active flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathCharacter : Character
{
	[SerializeField]
	protected Transform m_nodePrefab;
	
	protected List<Vector2> m_path;

    protected Vector2 m_startNode;
	
	protected int m_index;

    protected List<Transform> m_nodes;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        m_nodes = new List<Transform>();
        m_startNode = position;
    }
	
	public virtual void setNodes(List<Vector2> p_path)
    {
        createNodes(p_path);
        m_path = new List<Vector2>();

        // An open path with more than two nodes is made into a round trip by adding its inner
        // nodes in reverse: A,B,C becomes A,B,C,B, and the index then wraps back to A.
        if (p_path.Count > 2 && (p_path[0].x != p_path[p_path.Count - 1].x || p_path[0].y != p_path[p_path.Count - 1].y)) {
            m_path.AddRange(p_path);
            for (int i = p_path.Count - 2; i > 0; i--) {
                m_path.Add(p_path[i]);
            }
        } else {
            m_path.AddRange(p_path);

            // remove double starting node from path. Only after saving the path's nodes.
            if (p_path.Count > 2) {
                // A closed path ends on its start node, so the last entry is dropped: A,B,C,A
                // becomes A,B,C.
                m_path.RemoveAt(m_path.Count - 1);
            }
        }

        m_index = 0;
    }

    protected virtual void createNodes(List<Vector2> p_path)
    {
        for (int i = 0; i < p_path.Count; i++) {
            Vector2 nodePos = p_path[i];

            Vector2 direction = Vector2.zero;
            if (p_path.Count > i + 1) {
                Vector2 nextNode = p_path[i + 1];

                // Stops once nodePos is one step past nextNode. From (0,0) to (2,0) this places
                // markers at (0,0), (1,0) and (2,0), and the next pair starts again at (2,0).
                while ((nextNode + direction).Equals(nodePos) == false) {
                    createNode(nodePos);
                    direction = new Vector2(
                        System.Math.Sign(nextNode.x - nodePos.x),
                        System.Math.Sign(nextNode.y - nodePos.y)
                        );
                    nodePos += direction;
                }
            }
        }
    }

    protected virtual void createNode(Vector2 l_pos)
    {
        Transform node = Instantiate(m_nodePrefab);
        node.SetParent(transform.parent);

        node.position = l_pos;
        SpriteRenderer nodeRenderer = node.GetComponent<SpriteRenderer>();
        // Markers sort one below the character so it is drawn over them.
        nodeRenderer.sortingOrder = m_renderer.sortingOrder - 1;
        m_nodes.Add(node);
    }

    protected virtual void findPathDirection()
    {
        Vector2 currentNode = m_path[m_index];

        // When the current waypoint is reached, the index moves on, wrapping to 0 after the last
        // one.
        if (position.x == currentNode.x && position.y == currentNode.y) {
            m_index++;
            if (m_index >= m_path.Count) {
                m_index = 0;
            }
            currentNode = m_path[m_index];
        }
        
        // Vertical steps are tried before horizontal ones, in the order up, right, down, left.
        // Only horizontal steps change looking, so the sprite keeps facing sideways while
        // climbing.
        if (currentNode.y > position.y) {
            direction = Vector2.up;
        } else if (currentNode.x > position.x) {
            looking = direction = Vector2.right;
        } else if (currentNode.y < position.y) {
            direction = Vector2.down;
        } else if (currentNode.x < position.x) {
            looking = direction = Vector2.left;
        }
    }

    public override void death()
    {
        base.death();
        m_nodes.ForEach(x => x.gameObject.SetActive(false));
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();

        meta.values.Add("index", m_index);
        return meta;
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        // Marker visibility follows the restored active flag, so a character that is dead in the
        // saved state keeps its markers hidden.
        m_index = (int)p_meta.values["index"];

        m_nodes.ForEach(x => x.gameObject.SetActive(active));
    }
}
