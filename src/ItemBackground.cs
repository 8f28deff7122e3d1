/*
 * Holds a background, its pressed state and a material; Destroy frees nothing.
 */
using UnityEngine;

public class ItemBackground {
  public ItemBackground(BackgroundBase inBackground) {
    background = inBackground;
    isPressed = false;
  }

  public void Destroy() {
  }

  public BackgroundBase background {
    get;
    set;
  }

  public bool isPressed {
    get;
    set;
  }
  public Material m_Material;
}
