namespace AlbeDor.CommonEntities.UniParams;

/// <summary>
/// Делегат который отображает имя свойства
/// </summary>
/// <param name="sender">Источник</param>
/// <param name="propertyName">Имя свойства</param>
public delegate void StringDelegate(object sender, params string[] propertyName);
