// Stand-in for Behavior Designer's shared variables (SharedVariable, SharedVariable<T> and the built-in Shared* types), headless.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    // A value that tasks share; a variable with a Name is bound to the tree's variable of that name.
    [Serializable]
    public abstract class SharedVariable
    {
        [SerializeField]
        string mName;

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public bool IsShared
        {
            get { return !string.IsNullOrEmpty(mName); }
        }

        internal SharedVariable Copy()
        {
            return (SharedVariable)MemberwiseClone();
        }
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField]
        protected T mValue;

        public T Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override string ToString()
        {
            return mValue == null ? "(null)" : mValue.ToString();
        }
    }

    [Serializable]
    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value) { return new SharedBool { Value = value }; }
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) { return new SharedFloat { Value = value }; }
    }

    [Serializable]
    public class SharedVector3 : SharedVariable<Vector3>
    {
    }

    [Serializable]
    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { Value = value }; }
    }

    [Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { Value = value }; }
    }
}
