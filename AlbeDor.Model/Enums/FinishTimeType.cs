namespace AlbeDor.Model.Enums
{
	/// <summary>
	/// A fixed time, or a time tied to sunrise or sunset. StartTimeType has the same members.
	/// </summary>
	public enum FinishTimeType
    {
        Time,    //point
        Sunrize, //relative to time interval
        Sunset   //relative to time interval
    }
}
