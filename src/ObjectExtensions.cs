public static class ObjectExtensions {
  /// <summary>
  /// Returns true when the reference is not null.
  /// </summary>
  public static bool IsNotNull(this object reference, string referenceName) {
    if (reference == null) {
      return false;
    }
    return true;
  }
}
