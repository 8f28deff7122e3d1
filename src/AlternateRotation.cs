/*
 * Subclass of BaseModel with an empty Awake, whose drag-begin and animation-parameter hooks just
 * pass their arguments to the base class.
 */
using UnityEngine;

public class AlternateRotation : BaseModel
{
	void Awake ( )
	{	
	}

    protected override void DragBegins ( Group originalGroup, Group draggedGroup )
    {
        base.DragBegins(originalGroup, draggedGroup);
    }

    public override void AnimParamChanged ( AnimParam param, bool requiredStateChanged )
    {
        base.AnimParamChanged ( param, requiredStateChanged );
    }
}
