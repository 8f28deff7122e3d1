/*
 * Abstract base that gives each group its own GameObject for name and position, and keeps two
 * bounding boxes plus a volume. Subclasses fill in the boxes through CalculateBounds and answer
 * the part queries.
 */
using UnityEngine;

public abstract class GroupBase
{
  /// <summary>
  /// BoundingBox is the settled box, and BoundingBoxAnim follows parts during animation. Both are
  /// plain fields so the position setter can edit their centres in place.
  /// </summary>
  Bounds BoundingBox;
  Bounds BoundingBoxAnim;

  protected GroupBase(string name)
  {
    gameObject = new GameObject();
    
    bounds = new Bounds(position, Vector3.zero);
    volume = 0;

    gameObject.name = name;
  }

  public Vector3 position
  {
    get { return gameObject.transform.position; }
    set
    {
      // Keeps the box offset from the object: with the box centre at (1,0,0) and the object at the
      // origin, moving to (5,0,0) puts the centre at (6,0,0). The animated box is snapped onto the
      // same centre rather than keeping its own offset.
      Vector3 p = BoundingBox.center - gameObject.transform.position;
      gameObject.transform.position = value;
      BoundingBox.center = value + p;
      BoundingBoxAnim.center = BoundingBox.center;
    }
  }

  public string name
  {
    get { return gameObject.name; }
    protected set { gameObject.name = value; }
  }

  public GameObject gameObject { get; private set; }
  
  public Bounds bounds
  {
    get { return BoundingBox; }
    protected set { BoundingBox = value; }
  }
  public Bounds boundsAnim
  {
    get { return BoundingBoxAnim; }
    protected set { BoundingBoxAnim = value; }
  }
  public float volume { get; protected set; }

  public virtual void Destroy(bool destroyParts)
  {
    Object.Destroy(gameObject);
  }

  protected virtual void ResetBounds()
  {
    bounds = new Bounds(position, Vector3.zero);
    boundsAnim = new Bounds(position, Vector3.zero);
    volume = 0;
  }

  /// <summary>
  /// Volume of the settled axis-aligned box, not of boundsAnim.
  /// </summary>
  public virtual float GetSize()
  {
    return bounds.size.x * bounds.size.y * bounds.size.z;
  }

  protected abstract void CalculateBounds(bool animOnly);

  public abstract bool Contains(Part part);
  public abstract bool CanBePlaced(bool checkRequiredParts);
  public abstract bool HasConnector(Group group);
  public abstract bool HasConnector(Part part);
  public abstract void Show(E_ShowStyle show, bool setMaterials = true);
  public abstract void SetTransparency(float amount, bool showRed = false);
}
