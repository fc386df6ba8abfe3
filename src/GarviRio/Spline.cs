/*
 * Builds a piecewise cubic Bezier curve through 2D nodes and uses it as a y-of-x function.
 * GetYValue maps x to a curve parameter with GetTimeForX, which is linear in x within each
 * segment, then reads GetPosition(t).y. The nodes are expected in increasing x order. GetPosition
 * needs at least two nodes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarviRio {
[System.Serializable]
public class Spline {
	
	[System.Serializable]
	public class Node {
		public Vector2 pos;
		public Vector2 inTangent;
		public Vector2 outTangent;
		
		public Node(Vector2 pos) {
			this.pos = pos;
			// The default tangents point 3 units left and 3 units right, which keeps the curve
			// flat at each node.
			this.inTangent = new Vector2(-3,0);
			this.outTangent = new Vector2(3,0);
		}

		public virtual Vector2 InTangent {
			set {
				this.inTangent = value;
			}
		}
		public virtual Vector2 OutTangent {
			set {
				this.outTangent = value;
			}
		}
	}
	
	public List<Node> nodes = new List<Node>();
	
	/// <summary>
	/// Returns -1 left of the first node and Count-1 at or beyond the last node. Otherwise it
	/// returns the segment i whose nodes satisfy nodes[i].x &lt;= x &lt; nodes[i+1].x.
	/// </summary>
	public int GetNodeIndexAtX(float x) {
		if (x<nodes[0].pos.x) {
			return -1;
		}
		for (int i=0; i<nodes.Count-1; i++) {
			Node curNode = nodes[i];
			Node nextNode = nodes[i+1];
			if (x>=curNode.pos.x && x<nextNode.pos.x) {
				return i;
			}
		}
		return nodes.Count-1;
	}
	
	public float GetTimeForX(float pointX) {
		int nodeIndex = GetNodeIndexAtX(pointX);
		if (nodeIndex<0) {
			return 0;
		}
		if (nodeIndex==nodes.Count-1) {
			return nodes.Count-1;
		}
		
		Node node = nodes[nodeIndex];
		Node nextNode = nodes[nodeIndex+1];
		
		float posX = pointX-node.pos.x;
		// Example: with nodes at x=0 and x=4, pointX=1 gives t=0.25, and in segment 2 it would
		// give 2.25.
		float t = posX/(nextNode.pos.x-node.pos.x);
		t += nodeIndex;
		return t;
	}
	
	public Vector2 GetPosition(float t) {
		// Capping the index at Count-2 keeps index+1 valid, so at least two nodes are needed. t=Count-1
		// lands exactly on the last node.
		t = Mathf.Clamp(t, 0, nodes.Count-1);
		int index = Mathf.Min(Mathf.FloorToInt(t), nodes.Count-2);
		t = t-index;
		
		Node node0 = nodes[index];
		Node node1 = nodes[index+1];
		
		Vector2 p0 = node0.pos;
		Vector2 p1 = node0.pos + node0.outTangent;
		Vector2 p2 = node1.pos + node1.inTangent;
		Vector2 p3 = node1.pos;
		
		Vector2 p;
		p.x = 
			Mathf.Pow(1-t,3)*p0.x + 
			3*Mathf.Pow(1-t,2)*t*p1.x + 
			3*(1-t)*Mathf.Pow(t,2)*p2.x + 
			Mathf.Pow(t,3)*p3.x;
		p.y = 
			Mathf.Pow(1-t,3)*p0.y + 
			3*Mathf.Pow(1-t,2)*t*p1.y + 
			3*(1-t)*Mathf.Pow(t,2)*p2.y + 
			Mathf.Pow(t,3)*p3.y;

		return p;
	}
	
	public float GetYValue(float x) {
		float t = GetTimeForX(x);
		float y = GetPosition(t).y;
		return y;
	}
	
	public void SmoothTangents() {
		// The loop stops below Count-2, so the first node and the last two keep their tangents;
		// with four nodes only node 1 is smoothed.
		for (int i=1; i<(nodes.Count-2); i++) {
			Node prevNode = nodes[i-1];
			Node node = nodes[i];
			Node nextNode = nodes[i+1];
			
			// Guess tangents
			Vector2 dirVect = (nextNode.pos-prevNode.pos).normalized;
			float prevDist = Vector3.Distance(prevNode.pos, node.pos);
			float nextDist = Vector3.Distance(node.pos, nextNode.pos);
			node.InTangent = -dirVect*prevDist/2;
			node.OutTangent = dirVect*nextDist/2;
		}
	}
	
}

}
