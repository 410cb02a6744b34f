/*
 * Holds one user-facing message from a plugin or from the program itself, with title, text, flags
 * and severity. Equality compares owner id, title, text, flags and severity and requires the same
 * runtime type. GetHashCode combines the same parts, so equal messages hash alike in hash-based
 * collections. Icon maps the severity to a balloon-tip icon.
 */
namespace ZALVINIA
{
	using System.Windows.Forms;
	using PluginLib;

	internal class UserMessage
	{
		private static System.Diagnostics.TraceSource tsTracer =
			new System.Diagnostics.TraceSource( "ZALVINIA.ZALVINIAForm" );

		/// <summary>
		/// unchecked((uint)-1) is 4294967295, uint.MaxValue, the owner id used for messages with no
		/// plugin.
		/// </summary>
		public const uint N_OWNER_ZALVINIA = unchecked( ( uint )-1 );
		private Plugin m_plugin;
		private string m_sTitle;
		private string m_sMessage;
		private PluginLib.UserMessageFlags m_nMessageFlags;
		private PluginLib.SeverityLevel m_nSeverityLevel;

		public Plugin Plugin
		{
			get { return ( m_plugin ); }
			set { m_plugin = value; }
		}

		public string Title
		{
			get { return ( m_sTitle ); }
			set { m_sTitle = value; }
		}

		public string Message
		{
			get { return ( m_sMessage ); }
			set { m_sMessage = value; }
		}

		public PluginLib.UserMessageFlags MessageFlags
		{
			get { return ( m_nMessageFlags ); }
			set { m_nMessageFlags = value; }
		}

		public PluginLib.SeverityLevel SeverityLevel
		{
			get { return ( m_nSeverityLevel ); }
			set { m_nSeverityLevel = value; }
		}

		public uint OwnerID
		{
			get
			{
				// The object cast makes this a plain reference test. A plugin's DisplayOrder
				// serves as its owner id, so messages from two plugins with the same display order
				// can compare equal.
				return ( ( ( object )m_plugin == null ) ? N_OWNER_ZALVINIA : m_plugin.DisplayOrder );
			}
		}

		public ToolTipIcon Icon
		{
			get
			{
				ToolTipIcon icon = ToolTipIcon.None;
				// Any severity level other than these three maps to no icon.
				switch ( m_nSeverityLevel )
				{
					case PluginLib.SeverityLevel.Information:
						icon = ToolTipIcon.Info;
						break;
					case PluginLib.SeverityLevel.Warning:
						icon = ToolTipIcon.Warning;
						break;
					case PluginLib.SeverityLevel.Error:
						icon = ToolTipIcon.Error;
						break;
				} 
				return ( icon );
			}
		}

		public UserMessage( Plugin plugin, string sTitle, string sMessage, PluginLib.UserMessageFlags nMessageFlags, PluginLib.SeverityLevel nSeverity )
		{
			m_plugin = plugin;
			m_sTitle = sTitle;
			m_sMessage = sMessage;
			m_nMessageFlags = nMessageFlags;
			m_nSeverityLevel = nSeverity;
		}

		public override bool Equals( object obj )
		{
			bool isEqual = false;
			if ( obj is UserMessage )
			{
				// Delegates to the == operator, so Equals and == always agree.
				isEqual = ( this == ( UserMessage )obj );
			}
			return isEqual;
		}

		public static bool operator == ( UserMessage umsg1, UserMessage umsg2 )
		{
			bool isEqual = false;
			// Casting to object makes these reference checks, which keeps them from calling back
			// into this operator.
			if ( ( object )umsg1 == ( object )umsg2 )
			{
				isEqual = true;
			}
			else if ( ( object )umsg1 == null || ( object )umsg2 == null )
			{
				isEqual = false;
			}
			else if ( umsg1.GetType() != umsg2.GetType() )
			{
				isEqual = false;
			}
			else
			{
				isEqual = ( umsg1.OwnerID == umsg2.OwnerID )
					&& ( umsg1.m_sTitle == umsg2.m_sTitle)
					&& ( umsg1.m_sMessage == umsg2.m_sMessage )
					&& ( umsg1.m_nMessageFlags == umsg2.m_nMessageFlags )
					&& ( umsg1.m_nSeverityLevel == umsg2.m_nSeverityLevel );
			}
			return isEqual;
		}

		public static bool operator != ( UserMessage umsg1, UserMessage umsg2 )
		{
			return !( umsg1 == umsg2 );
		}
		
		public override int GetHashCode()
		{
			// The hash uses the owner id, as equality does, and a null
			// title or message throws here.
			return OwnerID.GetHashCode()
				+  m_sTitle.GetHashCode()
				+ m_sMessage.GetHashCode()
				+ m_nMessageFlags.GetHashCode()
				+ m_nSeverityLevel.GetHashCode();
		}
	}
}
