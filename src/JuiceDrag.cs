/*
 * Lets the player drag a copy of a juice sprite onto a machine container. The copy follows the
 * pointer. Dropping it within 80 units of a free container hands this object's sibling index to
 * the cheese factory and removes the copy. Any other drop starts a return animation that flies the
 * copy back to where the drag began while shrinking it, then destroys it. jumpTime is shared
 * between the drag handlers and Update: -1 means no return animation is running.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JuiceDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private SelectCheese factory;
    public GameObject juiceObj;
    private GameObject dragObj;
    private GlobalThings gt;

    private Vector3 startPos;
    private Vector3 endPos;
    public float jumpTime;
    bool dragEnded;
    Vector3 lastPos;

    public Sprite[] juices;
    public Transform[] target;

    void Start()
    {
        factory = GameObject.Find("ShowContentInMachine").GetComponent<SelectCheese>();
        jumpTime = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // The return runs while jumpTime is in [0, 1). It advances 2.5 per second, so it takes 0.4
        // s. Once jumpTime passes 1, this branch stops firing.
        if (jumpTime < 1 && jumpTime >= 0)
        {
            jumpTime += Time.unscaledDeltaTime * 2.5f;
            dragObj.transform.position = Vector3.Lerp(endPos, startPos, jumpTime);
            dragObj.transform.localScale = Vector3.Lerp(juiceObj.transform.localScale, Vector3.zero, jumpTime);
            if (jumpTime > 1)
            {
                Destroy(dragObj);
            }
        }
        else if (dragEnded && lastPos == transform.position)
        {
            Destroy(dragObj);
        }

        lastPos = transform.position;
    }

    public void OnBeginDrag(PointerEventData pointerdata)
    {
        GameObject main = GameObject.Find("Main");
        // A copy still flying back from a missed drop goes, and its animation stops.
        if (dragObj != null)
        {
            Destroy(dragObj);
        }
        jumpTime = -1;
        dragObj = Instantiate(juiceObj, main.transform);
        // The dragged copy is shown at twice the template's scale.
        dragObj.transform.localScale *= 2;
        dragObj.transform.position = pointerdata.position;
        startPos = pointerdata.position;
        // The sibling index selects the sprite here and the cheese in dropCheese, so the juices
        // order must match the child order.
        dragObj.GetComponent<UnityEngine.UI.Image>().sprite = juices[transform.GetSiblingIndex()];
        dragEnded = false;
    }

    public void OnDrag(PointerEventData pointerdata)
    {
        dragObj.transform.position = pointerdata.position;
    }

    public void OnEndDrag(PointerEventData pointerdata)
    {
        dragEnded = true;

        // Containers are checked in index order, and the first close, free one takes the drop.
        for (int i = 0; i < SelectCheese.containerCount; i++)
        {
            if (Vector3.Distance(pointerdata.position, target[i].position) < 80 && factory.checkIfContFree(i))
            {
                end(true, i);
                return;
            }
        }
        end(false);
    }

    public void end(bool success, int target = 0)
    {
        if (success)
        {
            factory.dropCheese(transform.GetSiblingIndex(), target);
            Destroy(dragObj);
        }
        else
        {
            // A failed drop starts the return animation from the point where the pointer was
            // released.
            jumpTime = 0;
            endPos = dragObj.transform.position;
        }
    }

}
