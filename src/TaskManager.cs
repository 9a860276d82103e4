using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 协同管理器: runs routines as coroutines and keeps caller-owned task lists up to date.
/// </summary>
public class TaskManager : MonoBehaviour
{
    public class Task
    {
    }

    public Task StartTask(IEnumerator routine, bool autoRemove, List<Task> taskList = null)
    {
        Task task = new Task();
        if (taskList != null)
            taskList.Add(task);
        StartCoroutine(Run(task, routine, autoRemove, taskList));
        return task;
    }

    private IEnumerator Run(Task task, IEnumerator routine, bool autoRemove, List<Task> taskList)
    {
        yield return StartCoroutine(routine);
        if (autoRemove && taskList != null)
            taskList.Remove(task);
    }
}
