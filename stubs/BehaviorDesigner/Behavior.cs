// Stand-in for Behavior Designer's Behavior and BehaviorTree components: runs a task list the way a sequence node does, headless.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    // The tree is one sequence, set up in code (tasks, variables). Each Update ticks the running task; a task
    // that succeeds hands over to the next one in the same tick; a failure, or the last success, ends the pass,
    // and the next pass starts from the first task in the next frame when restartWhenComplete is set.
    public abstract class Behavior : MonoBehaviour
    {
        public List<Task> tasks = new List<Task>();
        public List<SharedVariable> variables = new List<SharedVariable>();
        public bool restartWhenComplete = true;

        [NonSerialized]
        HashSet<Task> loaded = new HashSet<Task>();
        [NonSerialized]
        int index;
        [NonSerialized]
        bool running;
        [NonSerialized]
        bool passEnded;
        [NonSerialized]
        int interruptions;

        public SharedVariable GetVariable(string name)
        {
            foreach (SharedVariable v in variables)
            {
                if (v != null && v.Name == name)
                {
                    return v;
                }
            }
            return null;
        }

        void Update()
        {
            LoadNewTasks();
            if (passEnded)
            {
                if (!restartWhenComplete)
                {
                    return;
                }
                passEnded = false;
                index = 0;
            }

            int ticket = interruptions;
            while (index < tasks.Count)
            {
                Task task = tasks[index];
                if (!running)
                {
                    running = true;
                    task.OnStart();
                    if (ticket != interruptions)
                    {
                        return;
                    }
                }
                TaskStatus status = task.OnUpdate();
                if (ticket != interruptions)
                {
                    return;
                }
                if (status == TaskStatus.Running)
                {
                    return;
                }
                running = false;
                task.OnEnd();
                if (ticket != interruptions)
                {
                    return;
                }
                if (status == TaskStatus.Failure)
                {
                    break;
                }
                index++;
            }
            passEnded = true;
        }

        // Disabling interrupts the running task (OnEnd) and the tree starts over when enabled again.
        void OnDisable()
        {
            interruptions++;
            bool wasRunning = running;
            running = false;
            int was = index;
            index = 0;
            passEnded = false;
            if (wasRunning && was < tasks.Count)
            {
                tasks[was].OnEnd();
            }
        }

        // Tasks not seen before get their owner and shared variables, then OnAwake (all before any OnStart).
        void LoadNewTasks()
        {
            if (loaded == null)
            {
                loaded = new HashSet<Task>();
            }
            List<Task> fresh = null;
            for (int i = 0; i < tasks.Count; i++)
            {
                Task task = tasks[i];
                if (task != null && !loaded.Contains(task))
                {
                    // Instantiate copies the task list by reference: a task of another tree gets its own copy here.
                    if (!ReferenceEquals(task.Owner, null) && !ReferenceEquals(task.Owner, this))
                    {
                        task = task.CopyForTree();
                        tasks[i] = task;
                    }
                    loaded.Add(task);
                    task.Owner = this;
                    Bind(task);
                    if (fresh == null)
                    {
                        fresh = new List<Task>();
                    }
                    fresh.Add(task);
                }
            }
            if (fresh != null)
            {
                foreach (Task task in fresh)
                {
                    task.OnAwake();
                }
            }
        }

        // As when the tree asset loads: empty shared-variable fields get a fresh variable, named ones the tree's.
        void Bind(Task task)
        {
            for (Type t = task.GetType(); t != null && t != typeof(Task); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType) || f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    SharedVariable value = (SharedVariable)f.GetValue(task);
                    if (value == null)
                    {
                        if (!f.FieldType.IsAbstract)
                        {
                            f.SetValue(task, Activator.CreateInstance(f.FieldType));
                        }
                    }
                    else if (value.IsShared)
                    {
                        SharedVariable shared = GetVariable(value.Name);
                        if (shared != null && f.FieldType.IsInstanceOfType(shared))
                        {
                            f.SetValue(task, shared);
                        }
                    }
                }
            }
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
