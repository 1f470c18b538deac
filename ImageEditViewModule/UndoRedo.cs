/*
 * Undo history of the edit screen: a bounded list of states with a current position; a new state
 * drops the states after the current one and, past the capacity, the oldest.
 */
using System.Collections.Generic;

namespace ImageEditViewModule
{
    public class UndoRedo
    {
        public UndoRedoType Type { get; }
        public string EditImgPath { get; }
        public bool IsOrigin { get; }

        public UndoRedo(UndoRedoType type, string editImgPath, bool isOrigin)
        {
            Type = type;
            EditImgPath = editImgPath;
            IsOrigin = isOrigin;
        }
    }

    public class UndoRedoHistory<T>
    {
        private readonly List<T> _states = new List<T>();
        private readonly int _capacity;
        private int _current = -1;

        public UndoRedoHistory(int capacity)
        {
            _capacity = capacity;
        }

        public bool IsCanUndo => _current > 0;
        public bool IsCanRedo => _current < _states.Count - 1;

        public void AddState(T state)
        {
            _states.RemoveRange(_current + 1, _states.Count - _current - 1);
            _states.Add(state);
            if (_states.Count > _capacity)
                _states.RemoveAt(0);
            _current = _states.Count - 1;
        }

        public T Undo()
        {
            return IsCanUndo ? _states[--_current] : default;
        }

        public T Redo()
        {
            return IsCanRedo ? _states[++_current] : default;
        }

        public void Clear()
        {
            _states.Clear();
            _current = -1;
        }
    }
}
