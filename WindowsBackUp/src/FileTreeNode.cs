/*
 * Models one file or folder row in a tree of check boxes for a WPF view. A change made through
 * IsSelected calls the callback given to the constructor with the old and new values;
 * SetSelectedState changes the value without that call. Expanding or collapsing a node raises a
 * notification on the node and its whole loaded subtree, because each row's IsCompactTreeRow
 * depends on its ancestors. Children are filled through SetChildren, the caller keeps
 * IsChildrenLoaded and IsChildrenLoading up to date, and ResetChildren puts a node back in the
 * unloaded state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TS.MvvmLight;

/// <summary>
/// 文件树节点，支持目录父子关系与三态复选框联动
/// </summary>
public sealed class FileTreeNode : ViewModelBase
{
    /// <summary>
    /// Receives the node, the old value and the new value after every change made through
    /// IsSelected.
    /// </summary>
    private readonly Action<FileTreeNode, bool?, bool?> _onIsSelectedChanged;
    private bool? _isSelected;

    /// <summary>
    /// 显示名
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// 完整路径
    /// </summary>
    public string Path { get; private set; }

    /// <summary>
    /// 文件大小（目录为 0）
    /// </summary>
    public long Size { get; private set; }

    /// <summary>
    /// 是否为目录
    /// </summary>
    public bool IsDirectory { get; private set; }

    /// <summary>
    /// 父节点（根节点为 null）
    /// </summary>
    public FileTreeNode Parent { get; private set; }

    /// <summary>
    /// 树层级深度（根节点为 0）
    /// </summary>
    public int Depth { get; private set; }

    /// <summary>
    /// 紧凑树行左侧留白
    /// </summary>
    public Thickness TreeIndent { get { return new Thickness(Depth * 20, 0, 0, 0); } }

    /// <summary>
    /// 当前节点的连接槽位，从左到右对应各祖先层级
    /// </summary>
    public IEnumerable<int> TreeGuideSlots { get { return Enumerable.Range(0, Depth); } }

    /// <summary>
    /// 自身或任一层级更浅的祖先节点处于展开状态时为 true
    /// </summary>
    public bool IsCompactTreeRow
    {
        // Walks up from this node through Parent. Example: a collapsed depth-2 node with an
        // expanded depth-1 parent returns true; if neither it nor any ancestor is expanded it
        // returns false.
        get
        {
            for (FileTreeNode file = this; file != null; file = file.Parent)
            {
                if (file.IsExpanded && (ReferenceEquals(file, this) || file.Depth < Depth))
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// 子节点集合 (仅目录节点使用)
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<FileTreeNode> Children { get; private set; }
    /// <summary>
    /// 是否具有子节点 (目录均显示箭头，懒加载)
    /// </summary>
    public bool HasChildren { get { return IsDirectory; } }
    /// <summary>
    /// 是否选中 (null 表示半选中状态)
    /// </summary>
    public bool? IsSelected
    {
        get { return _isSelected; }
        set
        {
            // Only a real change notifies and calls back, so assigning the current value, null for
            // half-checked included, does nothing.
            if (_isSelected != value)
            {
                bool? oldValue = _isSelected;
                _isSelected = value;
                RaisePropertyChanged(StringResources.eco(1380039888));

                // The field is already updated, so the callback reads the new value.
                _onIsSelectedChanged(this, oldValue, value);
            }
        }
    }

    private bool _isExpanded = false;
    /// <summary>
    /// 是否展开
    /// </summary>
    public bool IsExpanded
    {
        get { return _isExpanded; }
        set
        {
            if (_isExpanded != value)
            {
                _isExpanded = value;
                RaisePropertyChanged(StringResources.eco(1380037892));
                RaiseExpandedVisualPropertiesChanged();
            }
        }
    }

    /// <summary>
    /// Recurses only through Children, so unloaded nodes are skipped; each descendant's
    /// IsCompactTreeRow reads this node's IsExpanded.
    /// </summary>
    private void RaiseExpandedVisualPropertiesChanged()
    {
        RaisePropertyChanged(StringResources.eco(1379927542));

        foreach (FileTreeNode child in Children)
        {
            child.RaiseExpandedVisualPropertiesChanged();
        }
    }

    private bool _isChildrenLoaded = false;
    /// <summary>
    /// 子节点是否已加载 (避免重复枚举)
    /// </summary>
    public bool IsChildrenLoaded
    {
        get { return _isChildrenLoaded; }
        set
        {
            if (_isChildrenLoaded != value)
            {
                _isChildrenLoaded = value;
                RaisePropertyChanged(StringResources.eco(1379927535));
            }
        }
    }

    private bool _isChildrenLoading = false;
    /// <summary>
    /// 是否正在异步加载子节点 (避免竞态)
    /// </summary>
    public bool IsChildrenLoading
    {
        get { return _isChildrenLoading; }
        set
        {
            if (_isChildrenLoading != value)
            {
                _isChildrenLoading = value;
                RaisePropertyChanged(StringResources.eco(1379927424));
            }
        }
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public FileTreeNode(string name, string path, long size, bool isDirectory, FileTreeNode parent, int depth, Action<FileTreeNode, bool?, bool?> onIsSelectedChanged)
    {
        // A null name or path becomes empty and a negative size or depth becomes 0; Depth is used
        // as given, not taken from parent.
        Name = name ?? string.Empty;
        Path = path ?? string.Empty;
        Size = System.Math.Max(0L, size);
        IsDirectory = isDirectory;
        Parent = parent;
        Depth = System.Math.Max(0, depth);
        _onIsSelectedChanged = onIsSelectedChanged;
        Children = new System.Collections.ObjectModel.ObservableCollection<FileTreeNode>();
        // Starts unchecked by writing the field directly, so the callback is not called.
        _isSelected = false;
    }

    /// <summary>
    /// 不触发联动地设置选中值
    /// </summary>
    /// <param name="value">选中状态值</param>
    internal void SetSelectedState(bool? value)
    {
        if (_isSelected != value)
        {
            _isSelected = value;
            RaisePropertyChanged(StringResources.eco(1380039888));
        }
    }

    /// <summary>
    /// 覆盖子节点集合 (不触发联动)
    /// </summary>
    /// <param name="children">新的子节点集合</param>
    internal void SetChildren(IEnumerable<FileTreeNode> children)
    {
        // Sets neither Parent nor IsChildrenLoaded; each Add raises its own collection change.
        Children.Clear();
        foreach (FileTreeNode child in children)
        {
            Children.Add(child);
        }
    }

    /// <summary>
    /// 清空所有子节点
    /// </summary>
    internal void ResetChildren()
    {
        // The flags are reset through their setters so bound views are notified.
        Children.Clear();
        IsChildrenLoaded = false;
        IsChildrenLoading = false;
    }
}
