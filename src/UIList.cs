using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This serves as a basic list UI system that manages a collection of cells. You can populate the list with a set of items
public class UIList : MonoBehaviour
{
    //Cells that the list contains. This dynamically gets populated by calling Populate.
    [HideInInspector]
    public List<GameObject> Cells = new();

    //The prototypes that cells can be instantiated from
    public List<MonoBehaviour> Prototypes;

    //Automatically clear after awake to remove any pre-existing cells left over from design
    public virtual void Awake()
    {
        // Prototype cells are kept and hidden by Clear; only spawned cells are destroyed.
        Clear();
    }

    //Add cells to the list according to the ListInfo passed in
    public virtual void Populate(ArrayList info, bool extendList = false)
    {
        // With extendList set, new cells are appended after the existing ones instead of replacing
        // them.
        if (!extendList)
        {
            Clear();
        }

        //Instantiate new child objects and populate their methods with the dynamic list information
        for (int i = 0; i < info.Count; i++)
        {
            //Instantiate new cell object from the prototype collection
            GameObject cell = Instantiate(GetPrototype(info[i]).gameObject);

            //Add new cell to the list
            Cells.Add(cell);

            //Set the cells parent to this list
            cell.transform.SetParent(transform);
            // The prototype's scale is copied again after parenting, since SetParent keeps world
            // scale and can change local scale.
            cell.transform.localScale = GetPrototype(info[i]).transform.localScale;

            //Set the cell to be active
            cell.gameObject.SetActive(true);

            //Populate the list cell with info
            (cell.GetComponent(typeof(IListCell)) as IListCell).Init(info[i]);
        }
    }

    //Returns the cell prototype that matches the supplied data type
    public virtual MonoBehaviour GetPrototype(object data)
    {
        foreach (MonoBehaviour prototype in Prototypes)
        {
            // The first prototype whose IListCell reports the item's exact runtime type is used;
            // subclasses do not match a base type.
            if (prototype.GetComponent<IListCell>().GetDataType() == data.GetType())
            {
                return prototype;
            }
        }

        // A null return makes Populate throw on the following gameObject access.
        Debug.LogError("Unable to find cell prototype for type: " + string.Format("{0}", data.GetType()));

        return null;
    }

    //Clear down the list; destroying all child objects
    public void Clear()
    {
        for (int i = 0; i < Cells.Count; i++)
        {
            Destroy(Cells[i]);
        }

        // A new list is assigned because Destroy only takes effect at the end of the frame.
        Cells = new();

        //Set prototypes to hidden. Prototypes are not destroyed as they are used to build further entries
        for (int i = 0; i < Prototypes.Count; i++)
        {
            Prototypes[i].gameObject.SetActive(false);
        }
    }
}
