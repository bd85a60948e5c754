// Stand-in for Behavior Designer's tasks (Task, Action, Conditional, TaskStatus and the task attributes), headless.
using System;
using System.Reflection;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    // Lifecycle, run by the owning Behavior: OnAwake once when the tree loads, OnStart when the task begins,
    // OnUpdate each tick until it returns Success or Failure, OnEnd when it finishes or is interrupted.
    // OnReset is the editor's reset of the task's fields (not called at run time).
    [Serializable]
    public abstract class Task
    {
        [NonSerialized]
        Behavior owner;

        [NonSerialized]
        protected Transform transform;

        public Behavior Owner
        {
            get { return owner; }
            set
            {
                owner = value;
                transform = value != null ? value.transform : null;
            }
        }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public virtual void OnReset()
        {
        }

        // A copy for another tree, made the way Instantiate copies serialized data: a new task whose public and
        // [SerializeField] fields are copied (shared variables as copies of their own); run-time fields start fresh.
        internal Task CopyForTree()
        {
            Task copy = (Task)Activator.CreateInstance(GetType());
            for (Type t = GetType(); t != typeof(Task); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                    if (!serialized || f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    object v = f.GetValue(this);
                    SharedVariable shared = v as SharedVariable;
                    f.SetValue(copy, shared != null ? shared.Copy() : v);
                }
            }
            return copy;
        }
    }

    [Serializable]
    public abstract class Action : Task
    {
    }

    [Serializable]
    public abstract class Conditional : Task
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    // Editor checks only: the field must be set / must be bound to a tree variable.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SharedRequiredAttribute : Attribute
    {
    }
}
