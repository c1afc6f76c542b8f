using System.Diagnostics;
using System.Reflection;

public static class ObjectExtensions {
  /// <summary>
  /// Returns true when the reference is not null.
  /// </summary>
  public static bool IsNotNull(this object reference, string referenceName) {
    if (reference == null) {
      var st = new StackTrace();
      var sf = st.GetFrame(1);
      
      var currentMethodName = sf.GetMethod();      

      return false;
    }
    return true;
  }
}
