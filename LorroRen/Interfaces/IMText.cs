namespace LorroRen.Interfaces
{
	/// <summary>
	/// Contract for multi-line text: insertion point, content, style (by name and by database
	/// handle), box width and height, text height and rotation.
	/// </summary>
	public interface IMText : IEntity
	{
		/// <summary>
		/// The insertion point of the multi-line text.
		/// </summary>
		IPoint Location { get; set; }
		/// <summary>
		/// The text content of the multi-line text.
		/// </summary>
		string Content { get; set; }
		/// <summary>
		/// The name of the multi-line text style.
		/// </summary>
		string StyleName { get; set; }
		/// <summary>
		/// The handle of the multi-line text style.
		/// </summary>
		long StyleHandle { get; set; }
		/// <summary>
		/// The width of the multi-line text.
		/// </summary>
		double Width { get; set; }
		/// <summary>
		/// The height of the multi-line text.
		/// </summary>
		double Height { get; set; }
		/// <summary>
		/// The text height of the multi-line text.
		/// </summary>
		double TextHeight { get; set; }
		/// <summary>
		/// The rotation of the multi-line text.
		/// </summary>
		double Rotation { get; set; }
    }
}
