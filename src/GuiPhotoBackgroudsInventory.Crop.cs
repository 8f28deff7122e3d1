using UnityEngine;

public partial class GuiPhotoBackgroudsInventory
{
	// The centred part of an image of that size with the photos' aspect ratio; false when the image
	// has that ratio already (to the pixel), so nothing needs cutting.
	private bool GetDesiredCrop(Vector2 imageSize, out Rect cropRect)
	{
		float aspect = ItemPhoto.screenAspectRatio;
		float width = Mathf.Min(imageSize.x, Mathf.RoundToInt(imageSize.y * aspect));
		float height = Mathf.Min(imageSize.y, Mathf.RoundToInt(imageSize.x / aspect));

		cropRect = new Rect(Mathf.Floor((imageSize.x - width) * 0.5f), Mathf.Floor((imageSize.y - height) * 0.5f), width, height);
		return width < imageSize.x || height < imageSize.y;
	}
}
