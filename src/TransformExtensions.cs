/*
 * Transform helpers for finding a child's component, placing a transform under a new parent with
 * reset scale and position, checking for children and destroying all children.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class TransformExtensions {

  public static T ExtractComponent<T>(this Transform reference, string childName) where T : class {
    var childTransform = reference.Find(childName);
    if (childTransform != null) {
      var component = childTransform.GetComponent<T>();
      if (component != null) {         
        return component;
      }      
    }
    // Returns null both when the named child is missing and when that child lacks a T component.
    return null;
  }

  public static void InitialSetup(this Transform reference, string name, Transform parent) {
    reference.name = name;
    reference.SetParent(parent);
    reference.localScale = Vector3.one;
    reference.localPosition = Vector3.zero;
  }

  public static bool IsEmpty(this Transform reference) {
    return reference.childCount == 0;
  }

  public static void DestroyChildren(this Transform reference) {
    // Object.Destroy takes effect at the end of the frame, so childCount and IsEmpty still count
    // these children until then.
    var children = new List<Transform>();
    foreach (var childTransform in reference) {
      children.Add((Transform) childTransform);
    }
    foreach (var child in children) {
      UnityEngine.Object.Destroy(child.gameObject);
    }
    children.Clear();    
  }
}
