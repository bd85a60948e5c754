/*
 * Plays patterns arranged in groups. Each Pattern invokes its DoEvents and activates an Enabler,
 * and each PatternGroup picks its next pattern either randomly or in order. DoPatterns tracks one
 * current group: Invoke plays that group's next pattern and raises OnEventInvoked. NextGroup and
 * NextGroupLooping disable every pattern in the current group before moving on. Awake disables all
 * patterns so none start active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DoPatterns : MonoBehaviour, IEvent {
  public bool invokeCurrentOnEnable;
  [SerializeField, ReadOnly]
  int _currentGroup;

  public event DelIEventCalled OnEventInvoked;

  public enum LevelStyle {
    StopsAtMaximum,
    Loop
  }

  [System.Serializable]
  public class Pattern {
    [SerializeField]
    Enabler whatToDo;
    [SerializeField]
    List<DoEvent> theEvents = new List<DoEvent>();

    public void Invoke() {
      foreach (var item in theEvents) {
        item.InvokeEvent();
      }

      if (whatToDo != null) {
        whatToDo.SetActive(true);
      }
    }

    public void Disable() {
      if (whatToDo != null) {
        whatToDo.SetActive(false);
      }
    }

    public void AddEvent(DoEvent item) {
      theEvents.Add(item);
    }
  }

  [System.Serializable]
  public class PatternGroup {
    public List<Pattern> patterns = new List<Pattern>();

    public enum PatternGroupStyle {
      Random,
      Loop
    }

    public PatternGroupStyle style;

    int _current;

    public void Invoke() {
      if (patterns.Count <= 0) {
        return;
      }

      // The previous pattern is disabled before the next is chosen. On the first call _current is
      // 0, so in Loop mode pattern 0 is disabled and pattern 1 plays; with 3 patterns the order is
      // 1, 2, 0, 1.
      patterns[_current].Disable();

      switch (style) {
      case PatternGroupStyle.Random:
        // Random can pick the same pattern again, which then gets disabled and invoked again.
        _current = Random.Range(0, patterns.Count);
        break;
      case PatternGroupStyle.Loop:
        _current = (_current + 1) % patterns.Count;
        break;
      default:
        break;
      }

      patterns[_current].Invoke();
    }

    public void DisableCurrent() {
      patterns[_current].Disable();
    }

    public void DisableAll() {
      foreach (var item in patterns) {
        item.Disable();
      }
    }
  }

  public List<PatternGroup> patternGroups = new List<PatternGroup>();

  public void DeactivateCurrentGroup() {
    patternGroups[_currentGroup].DisableAll();
  }

  public void NextGroupAndInvoke(bool looping) {
    if (looping) {
      NextGroupLooping();
    } else {
      NextGroup();
    }

    Invoke();
  }

  public void NextGroup() {

    DeactivateCurrentGroup();
    // Once the last group is reached it stays current, so further calls replay it.
    if (_currentGroup < patternGroups.Count - 1) {
      _currentGroup++;
    }
  }

  public void NextGroupLooping() {
    DeactivateCurrentGroup();
    // Example: with 3 groups, index 2 wraps to 0.
    _currentGroup = (_currentGroup + 1) % patternGroups.Count;
  }

  [Button]
  public void Invoke() {
    patternGroups[_currentGroup].Invoke();

    if (OnEventInvoked != null) {
      OnEventInvoked();
    }
  }

  void Awake() {
    foreach (var item in patternGroups) {
      item.DisableAll();
    }
  }

  void OnEnable() {
    if (invokeCurrentOnEnable) {
      Invoke();
    }
  }

  /// <summary>
  /// Keeps the current group's patterns from staying active while this component is off.
  /// </summary>
  void OnDisable() {
    DeactivateCurrentGroup();
  }

  [Button]
  public void ChildrenAsPattern() {
    patternGroups = new List<PatternGroup>();

    var group = new PatternGroup();

    var pat = new Pattern();

    foreach (Transform child in transform) {
      FillPatternFromTransform(pat, child);
    }

    group.patterns.Add(pat);
    patternGroups.Add(group);
  }

  void FillPatternFromTransform(Pattern pat, Transform child) {
    DoEvent possibleEvent = child.GetComponent<DoEvent>();
    if (possibleEvent != null) {
      pat.AddEvent(possibleEvent);
    }
  }

  public void InvokeEvent() {
    Invoke();
  }
}
