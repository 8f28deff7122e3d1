/*
 * Collects groups that share one hash, with the first accepted group as the default. Each group's
 * multiGroup field points back here once the collection holds two or more groups, which also
 * clears single. RemoveItem and Clear reset that field. Sort orders the groups by their base
 * part's multiPartIndex and makes the first one the default.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0618

public class MultiGroup
{
    // Use this for initialization
    public MultiGroup() 
    {
        groups = new List<Group>();
        single = true;
        defaultGroup = null;
    }

    public Group defaultGroup { get; private set; }
    
    public List<Group> groups { get; private set; }

    public bool single { get; private set; }

    public bool AddItem(Group group, int index = -1)
    {
        // Rejects a group whose hash differs from the default's, or one already listed. A negative
        // or too large index appends. Example: add A, then B with A's hash at index 0. The order
        // is B, A, both get multiGroup and the default stays A. Adding C with another hash returns
        // false.
        if ((defaultGroup != null && defaultGroup.hash != group.hash) || groups.Contains(group))
        {
            return false;
        }

        if (defaultGroup == null)
        {
            defaultGroup = group;            
        }

        if ((index < 0) || (index >= groups.Count))
        {
            groups.Add(group);
        }
        else
        {
            groups.Insert(index, group);
        }

        if (groups.Count > 1)
        {
            single = false;
            group.multiGroup = this;
            defaultGroup.multiGroup = this;
        }

        return true;    
    }

    public bool RemoveItem(Group group)
    {
        bool wasDefaultGroup = false;
        if(defaultGroup == group)
        {
            wasDefaultGroup = true;
        }

        bool result = groups.Remove(group);

        // Removing the default promotes the new first group, or null when the list is empty.
        if(wasDefaultGroup && result)
        {
            if(groups.Count > 0)
            {
                defaultGroup = groups[0];
            }
            else
            {
                defaultGroup = null;
            }
        }

        group.multiGroup = null;

        return result;
    }

    public void Clear()
    {
        single = true;
        defaultGroup = null;
        for (int i = 0; i < groups.Count; i++)
        {
            groups[i].multiGroup = null;
        }
        groups.Clear();
    }

    public void Sort()
    {
        // Skipped for zero or one group, and when the default is assembled. List.Sort isn't
        // stable, so groups with equal indexes may swap.
        if(groups.Count <= 1)
        {
            return;
        }

        if(defaultGroup.assembled)
        {
            return;
        }

        groups.Sort(CompareMultiPartIndex);
        defaultGroup = groups[0];
    }

    private static int CompareMultiPartIndex(Group group1, Group group2)
    {
        if (group1.basePart.multiPartIndex > group2.basePart.multiPartIndex)
        {
            return 1;
        }
        else if (group1.basePart.multiPartIndex < group2.basePart.multiPartIndex)
        {
            return -1;
        }
        return 0;
    }
}
