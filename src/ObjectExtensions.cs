using System.Diagnostics;
using System.Reflection;

public static class ObjectExtensions {
  /// <summary>
  /// Returns true when the reference is not null; the name is the reverse of what the result means.
  /// </summary>
  public static bool IsNull(this object reference, string referenceName) {
    if (reference == null) {
      var st = new StackTrace();
      var sf = st.GetFrame(1);
      
      var currentMethodName = sf.GetMethod();      

      return false;
    }
    return true;
  }
}
