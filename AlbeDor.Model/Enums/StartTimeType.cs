namespace AlbeDor.Model.Enums
{
	/// <summary>
	/// Same members in the same order as FinishTimeType.
	/// </summary>
	public enum StartTimeType
    {
        Time,    //point
        Sunrize, //relative to time interval
        Sunset   //relative to time interval
    }
}
