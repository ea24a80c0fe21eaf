/*
 * Draws a rope through a row of transforms with a LineRenderer and couples the two end joints.
 * Start saves the rest length of the first and last gaps; each frame the line is redrawn, and the
 * end joint is shortened by however much the first gap has stretched, until the end gap closes and
 * the start joint is switched on.
 */
using UnityEngine;

public class Chain : MonoBehaviour {

    public Transform[] links;
    private Vector3[] linkPositions;
    private LineRenderer line;
    public DistanceJoint2D jointStart;
    public DistanceJoint2D jointEnd;
    public float dist1;
    public float dist2;

    private float defDistance1;
    private float defDistance2;
	// Use this for initialization
	void Start () {
        linkPositions = new Vector3[links.Length];
        for (int i = 0; i < linkPositions.Length; i++)
        {
            linkPositions[i] = links[i].position;
        }


        line = GetComponent<LineRenderer>();
        line.positionCount = linkPositions.Length;
        line.SetPositions(linkPositions);

        // Needs at least two links; the line holds one point per link.
        defDistance1 = Vector3.Distance(links[0].position, links[1].position);
        defDistance2 = Vector3.Distance(links[line.positionCount-1].position, links[line.positionCount-2].position);
	}
	
	// Update is called once per frame
	void Update () {
        line.SetPosition(0, links[0].position+links[0].up*0.85f);
        line.SetPosition(line.positionCount-1, links[line.positionCount-1].position + links[line.positionCount - 1].up * 0.85f);

        for (int i = 1; i < links.Length - 1; i++)
        {
            line.SetPosition(i, links[i].position);
        }

        // Once jointStart is on, dist1 freezes at its last value.
        if(!jointStart.enabled)
            dist1 = Vector3.Distance(links[0].position, links[1].position);
        dist2 = Vector3.Distance(links[line.positionCount - 1].position, links[line.positionCount - 2].position);
        if (dist2 < 2 && !jointStart.enabled)
        {
            jointStart.enabled = true;
        }

        // For example, rest gaps 1 and 3 with dist1 at 1.5 give 3 - 0.5 = 2.5.
        jointEnd.distance = defDistance2- (dist1 - defDistance1);


    }
}
