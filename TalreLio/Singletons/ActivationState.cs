namespace Singletons
{
  /// <summary>
  /// Inactive is zero, so a default-initialized value is Inactive.
  /// </summary>
  internal enum ActivationState
  {
    Inactive = 0,
    Active = 1,
  }
}
