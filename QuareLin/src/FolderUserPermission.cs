/*
 * View model for one user's row in a folder's sharing list. Permissions are kept as string values
 * in roles, and the allow properties add or remove those strings and notify bound views. Ownership
 * comes from comparing the user's encrypted id with the folder owner id, ignoring case; an owner
 * reads as closed and not modifiable. OpenCommand and SelectCommand flip isOpen and isSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using QuareLin.Model;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
  public class FolderUserPermission : NotifyBase
  {
    public FolderUserPermission()
    {
      // Both commands ignore their argument and flip a flag through its property, so bindings are
      // notified.
      this.OpenCommand = new RelayCommand(DoOpenRole);
      this.SelectCommand = new RelayCommand(DoSelectItem);
    }

    public string folderOwnerId;
    public string userEncId;
    public string userLoginId;
    public bool isOpenByOwner;
    public string fullName;
    private bool _isOpen;
    private bool _isSelected;
    public RelayCommand OpenCommand { get; set; }
    public RelayCommand SelectCommand { get; set; }

    public bool isOpen
    {
      get
      {
        // An owner always reads as closed whatever was stored, while the setter still stores the
        // value and notifies.
        if (isOwner) return false;
        return _isOpen;
      }
      set
      {
        _isOpen = value;
        NotifyPropertyChanged("isOpen");
      }
    }

    public bool isSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        _isSelected = value;
        NotifyPropertyChanged("isSelected");
      }
    }

    public String lastName
    {
      get
      {
        // Takes the first character of fullName, so fullName needs at least one character.
        return this.fullName.Substring(0, 1);
      }
    }

    public bool isOwner
    {
      get
      {
        return string.Equals(this.userEncId, this.folderOwnerId, StringComparison.OrdinalIgnoreCase);
      }
    }

    public String sharedType
    {
      get
      {
        if (isOwner) return "소유자";
        else return "공유자";
      }
    }

    public String displayInfo
    {
      get
      {
        return string.Format("{0} ({1})", this.fullName, this.loginId);
      }
    }

    public String displayName
    {
      get
      {
        // Owners get a fixed suffix after the name; everyone else shows the name alone.
        if (isOwner) return string.Format("{0} (나)", this.fullName);
        return string.Format("{0}", this.fullName);
      }
    }

    public bool isModifiable
    {
      get
      {
        if (isOwner) return false;
        return true;
      }
    }

    public string loginId
    {
      get
      {
        return userLoginId;
      }
    }

    /// <summary>
    /// Permission values are stored as the strings EnumUtils.toStringValue gives for each
    /// FolderPermissionType.
    /// </summary>
    public List<string> roles = new List<string>();

    public bool allowUpload
    {
      get
      {
        // A permission counts as granted when its string value is present in roles.
        return roles.Contains(EnumUtils.toStringValue(FolderPermissionType.UPLOAD));
      }
      set
      {
        if (value)
        {
          roles.Add(EnumUtils.toStringValue(FolderPermissionType.UPLOAD));
        }
        else
        {
          roles.Remove(EnumUtils.toStringValue(FolderPermissionType.UPLOAD));
        }
        NotifyPropertyChanged("allowUpload");
      }
    }

    public bool allowDownload
    {
      get
      {
        return roles.Contains(EnumUtils.toStringValue(FolderPermissionType.DOWNLOAD));
      }
      set
      {
        if (value)
        {
          roles.Add(EnumUtils.toStringValue(FolderPermissionType.DOWNLOAD));
        }
        else
        {
          roles.Remove(EnumUtils.toStringValue(FolderPermissionType.DOWNLOAD));
        }
        NotifyPropertyChanged("allowDownload");
      }
    }

    public bool allowDelete
    {
      get
      {
        return roles.Contains(EnumUtils.toStringValue(FolderPermissionType.DELETE));
      }
      set
      {
        if (value)
        {
          roles.Add(EnumUtils.toStringValue(FolderPermissionType.DELETE));
        }
        else
        {
          roles.Remove(EnumUtils.toStringValue(FolderPermissionType.DELETE));
        }
        NotifyPropertyChanged("allowDelete");
      }
    }

    public bool allowPreview
    {
      get
      {
        return roles.Contains(EnumUtils.toStringValue(FolderPermissionType.PREVIEW));
      }
      set
      {
        if (value)
        {
          // Turning preview on also grants comment reading when it is not yet held; turning it off
          // removes both, so allowComment can change too and is notified alongside.
          roles.Add(EnumUtils.toStringValue(FolderPermissionType.PREVIEW));
          if (!allowComment)
            roles.Add(EnumUtils.toStringValue(FolderPermissionType.read_comment));
        }
        else
        {
          roles.Remove(EnumUtils.toStringValue(FolderPermissionType.PREVIEW));
          roles.Remove(EnumUtils.toStringValue(FolderPermissionType.read_comment));
        }
        NotifyPropertyChanged("allowPreview");
        NotifyPropertyChanged("allowComment");
      }
    }

    public bool allowComment
    {
      get
      {
        return roles.Contains(EnumUtils.toStringValue(FolderPermissionType.read_comment));
      }
      set
      {
        if (value)
        {
          roles.Add(EnumUtils.toStringValue(FolderPermissionType.read_comment));
        }
        else
        {
          roles.Remove(EnumUtils.toStringValue(FolderPermissionType.read_comment));
        }
        NotifyPropertyChanged("allowComment");
      }
    }

    private void DoOpenRole(object obj)
    {
      // Goes through isOpen, so for an owner the read is always false and every toggle stores
      // true.
      isOpen = !isOpen;
    }

    private void DoSelectItem(object obj)
    {
      isSelected = !isSelected;
    }
  }
}
