namespace AlbeDor.CommonEntities.Input
{
	/// <summary>
	/// Input event
	/// </summary>
	public struct InputEvent
	{
		/// <summary>
		/// Event type
		/// </summary>
		public InputEventType Type;

		/// <summary>
		/// Alternate constructor
		/// </summary>
		/// <param name="iEventType">Input event type</param>
		/// <param name="down">Down flag</param>
		public InputEvent(InputEventType iEventType, bool down)
		{
			// A struct constructor must assign every field, Down included.
			Type = iEventType;
			Down = down;
		}

		/// <summary>
		/// Default value
		/// </summary>
		/// <returns>Default value</returns>
		public static InputEvent Default()
		{
			// A released event of type None.
			return new InputEvent(InputEventType.None, false);
		}

		/// <summary>
		/// Event is pressed
		/// </summary>
		public bool Down;
	}
}
