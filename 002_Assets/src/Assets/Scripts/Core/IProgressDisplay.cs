/*
 * Contract for a view exposing a progress value meant to range from 0 to 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.Core
{
  public interface IProgressDisplay
  {
    /// <summary>
    /// 0 - 1 value
    /// </summary>
    float Progress{
    set;
    get;
    }
  }
}
