using System;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using PluginLib;

namespace QuataTec
{
  /// <summary>
  /// Processor reads and parses the XML data received from the remote host.
  /// The arrangement of the XML data uses an RSS model, which is why some
  /// of the elements are named for RSS elements. The interpretation of the
  /// data is specific to the Touch Support Utility.
  /// Data is loaded into lists of the three BTO classes: Alert,
  /// MachDepends, and SwUpdate.
  /// </summary>
  public class Processor
  {
    // class constants
    /// <summary>
    /// String containing the XML "machine_depends" mnemonic.
    /// </summary>
    public const string S_XML_MACH_DEPENDS = "machine_depends";
    /// <summary>
    /// String containing the XML "user_alert" mnemonic.
    /// </summary>
    public const string S_XML_USER_ALERT   = "user_alert";    
    /// <summary>
    /// String containing the XML "swupdate" mnemonic.
    /// </summary>
    public const string S_XML_SW_UPDATE    = "swupdate";

    // locals
    private DateTime                 m_dtPublished;
    private static TraceSource       tsTracer= new TraceSource("QuataTec.Processor");
    private XmlReader                m_xread;
    private InterestedInItem         m_dlgInterestedInItem;
    private PluginLib.Plugin.EventLogger    m_dlgEventLogger;

    // RSS elements
    private const string S_XML_CHANNEL            = "channel";
    private const string S_XML_ITEM               = "item";
    private const string S_XML_PUBDATE            = "pubDate";

    // Common data elements
    private const string S_XML_TYPE               = "tsu:type";

    // ----------------------------------------------------
    /// <summary>
    /// Read Only Property
    /// Returns the publish date as a System.DateTime object.
    /// </summary>
    public DateTime PublishDate 
    {
      get { return m_dtPublished; }
    }

    /// <summary>
    /// Setter for a callback that will determine whether or not
    /// a data item found in the XML data is "interesting" and
    /// should be placed in a List structure. The callback is
    /// based on the type of data item.
    /// </summary>
    public InterestedInItem InterestedInItemCallback
    {
      set { m_dlgInterestedInItem = value; }
    }

    /// <summary>
    /// Setter for a callback that will log events from inside
    /// of this assembly to the PluginWrapper.
    /// </summary>
    public Plugin.EventLogger EventLoggerCallback
    {
      set { m_dlgEventLogger = value; }
    }

    /// <summary>
    /// Read Only Property to provide access to the internal List
    /// of machine dependencies.
    /// </summary>
    public LinkedList<MachDepends> MachDependsList
    {
      get { return m_listMachDepends; }
    }

    /// <summary>
    /// Read Only Property to provide access to the internal List
    /// of user alerts.
    /// </summary>
    public List<Alert> AlertsList
    {
      get { return m_listAlerts; }
    }

    /// <summary>
    /// Read Only Property to provide access to the internal List
    /// of software updates.
    /// </summary>
    public List<SwUpdate> SwUpdatesList
    {
      get { return m_listSwUpdates; }
    }

    // ----------------------------------------------------
    // locals
    private LinkedList<MachDepends>  m_listMachDepends= new LinkedList<MachDepends>();
    private List<Alert>              m_listAlerts     = new List<Alert>();
    private List<SwUpdate>           m_listSwUpdates  = new List<SwUpdate>();

    // Callback for Processor to determine if a data item is "interesting"
    /// <summary>
    /// Delegate for determining if a data item, based on its data type
    /// string, is "interesting" or not. This is a callback that is set by a
    /// setter.
    /// </summary>
    public delegate bool InterestedInItem(string sItem);


    // ----------------------------------------------------
    /// <summary>
    /// Default Ctor
    /// </summary>
    public Processor()
    {
      tsTracer.TraceInformation("[Processor] ==>");
      tsTracer.TraceInformation("[Processor] <==");
    }

    /// <summary>
    /// Create an XML file reader using the specified file path.
    /// This ensures that the parser ignores comments and whitespace.
    /// </summary>
    /// <param name="sFileName">path to the file to read</param>
    /// <returns>bool; true if the file was correctly accessed; false otherwise</returns>
    public bool CreateXmlFileReader(string sFileName)
    {
      tsTracer.TraceInformation("[CreateXmlFileReader] ==> sFileName [{0}]", sFileName);
      // Any failure in XmlReader.Create, such as a missing file or a bad path, is only traced; the
      // caller gets false and m_xread keeps whatever reader it held before.
      bool bRC= true;
      try
      {
        // Both settings matter to the parsers below: they read the node right after an element's
        // name as its value, and a whitespace or comment node there would be taken as the value
        // instead.
        XmlReaderSettings xset= new XmlReaderSettings();
        xset.IgnoreComments= true;
        xset.IgnoreWhitespace= true;
        m_xread= XmlReader.Create(sFileName, xset);
      }
      catch (Exception ex)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", ex);
        bRC= false;
      }

      tsTracer.TraceInformation("[CreateXmlFileReader] <== bRC [{0}]", bRC);
      return bRC;
    }

    /// <summary>
    /// Create an XmlReader to parse the XML data in the string passed in.
    /// </summary>
    /// <param name="sXmlData">a string containing the XML data to analyze</param>
    /// <returns>bool; true if successful; false otherwise</returns>
    public bool CreateXmlReader(string sXmlData)
    {
      // The whole XML string is written to the trace, so large feeds produce large trace entries.
      tsTracer.TraceInformation("[CreateXmlReader] ==> sXmlData [{0}]", sXmlData);
      bool bRC= true;

      try
      {
        // use a reader to access the string in memory
        XmlReaderSettings xset= new XmlReaderSettings();
        // The same settings as CreateXmlFileReader, and for the same reason: the parsers expect an
        // element's text to be the very next node.
        xset.IgnoreComments= true;
        xset.IgnoreWhitespace= true;
        StringReader sr= new StringReader(sXmlData);
        m_xread= XmlReader.Create(sr, xset);
      }
      catch (Exception ex)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "{0}", ex);
        bRC= false;
      }

      tsTracer.TraceInformation("[CreateXmlReader] <== bRC [{0}]", bRC);
      return bRC;
    }

    /// <summary>
    /// Close the (file) reader
    /// </summary>
    public void CloseXmlReader()
    {
      tsTracer.TraceInformation("[CloseXmlReader] ==>");
      // One of the Create methods must have been called first; with no reader, m_xread is null and
      // this throws.
      m_xread.Close();
      tsTracer.TraceInformation("[CloseXmlReader] <==");
      return;
    }

    /// <summary>
    /// Log events to the PluginWrapper (if its callback has been set).
    /// </summary>
    /// <param name="nSeverity">enum; the level of severity of the message</param>
    /// <param name="sError">text to log</param>
    private void LogEvent(SeverityLevel nSeverity, string sError)
    {
      // Every message is traced at Warning level, whatever nSeverity says; only the callback
      // receives the real severity.
      tsTracer.TraceEvent(TraceEventType.Warning, 0, "[LogEvent] nSeverity [{0}] sError [{1}]",
                          nSeverity, sError);
      // With no callback set, events go only to the trace source.
      if (m_dlgEventLogger != null)
      {
        m_dlgEventLogger(nSeverity, sError);
      }

      return;
    }

    /// <summary>
    /// Read the publish date (if any) before looking for the items in
    /// the XML data.
    /// </summary>
    public void ReadPubDate()
    {
      tsTracer.TraceInformation("[ReadPubDate] ==>");
      try
      {
        // The reader only moves forward, so this must run before the channel and items are read.
        // If no pubDate exists, the reader ends up at the end of the document.
        m_xread.ReadToFollowing(S_XML_PUBDATE);

        // If there is a publish date, read it into the element
        ReadXmlNode();
        tsTracer.TraceInformation("Found pubDate [{0}]", m_xread.Value);
        // DateTime.Parse uses the current culture. If the value is empty or cannot be parsed, it
        // throws and the catch below records DateTime.MinValue.
        m_dtPublished= DateTime.Parse(m_xread.Value);
      }
      catch (Exception ex)
      {
        tsTracer.TraceEvent(TraceEventType.Error, 0, "[ReadPubDate] Exception! [{0}]", ex.Message);
        // DateTime.MinValue marks that no publish date was read, so callers can test for it.
        m_dtPublished= DateTime.MinValue;
      }

      tsTracer.TraceInformation("[ReadPubDate] <==");
      return;
    }

    /// <summary>
    /// Read the XML data until we reach end of channel.
    /// </summary>
    /// <returns>bool; true if successful; false otherwise</returns>
    public bool ReadXmlData()
    {
      tsTracer.TraceInformation("[ReadXmlData] ==>");

      // This stays false unless the whole read finishes without an exception.
      bool bRC= false;
      try
      {
        //          /rss/channel
        // Find <pubDate> and read its value.
        ReadPubDate();

        // find <channel>
        m_xread.ReadToFollowing(S_XML_CHANNEL);

        // Look for items until we run out of elements or hit end of channel.
        bool bEndOfChannel= false;
        // The loop stops at </channel>, or when ReadXmlNode reports the end of the document.
        while (!bEndOfChannel && ReadXmlNode())
        {
          switch (m_xread.NodeType)
          {
            // Process elements
            case XmlNodeType.Element:
            {
              // Check for an item
              //          /rss/channel/item
              if (m_xread.Name == S_XML_ITEM)
              {
                // ProcessItem does not catch exceptions. A malformed item aborts the whole read
                // and lands in the catch below, so any items after it are not collected.
                bool bItemRC= ProcessItem();
              }

              // else is not an item; skip it
              break;
            }    // Element

            // Check for end of a channel element
            case XmlNodeType.EndElement:
            {
              //          /rss/channel
              if (m_xread.Name == S_XML_CHANNEL)
              {
                // end of channel
                bEndOfChannel= true;
              }

              // else skip this; it's end of an element we've already
              // processed.
              break;
            }    // EndElement
          }
        }

        // end of channel reached
        bRC= true;
      }
      catch (Exception ex)
      {
        // Exceptions from parsing become one SL_ERROR event. Items stored before the failure stay
        // in the lists, unsorted.
        LogEvent(SeverityLevel.SL_ERROR, ex.Message);
      }

      // Sort the alerts and updates
      if (bRC)
      {
          m_listAlerts.Sort();
          m_listSwUpdates.Sort();
      }

      tsTracer.TraceInformation("[ReadXmlData] <== bRC [{0}]", bRC);
      return bRC;
    }

    /// <summary>
    /// Log errors, one per line, found in the data class list passed in
    /// by logging them to the PluginWrapper.
    /// </summary>
    /// <param name="listErrors">list containing strings of error text</param>
    private void LogErrors(LinkedList<string> listErrors)
    {
      // Each error in the list becomes its own warning. An empty list logs nothing.
      foreach (string sError in listErrors)
      {
        LogEvent(SeverityLevel.SL_WARNING, sError);
      }
  
      return;
    }

    /// <summary>
    /// Extract the data item type from the XML data and use it to determine
    /// whether or not we are "interested" in the item and should keep it.
    /// </summary>
    /// <returns>bool; true if we are interested and stored the item; false otherwise</returns>
    /// <remarks>No exceptions are caught by this function. Use a higher
    /// level call to catch and log errors.</remarks>
    private bool ProcessItem()
    {
      tsTracer.TraceInformation("[ProcessItem] ==>");

      bool bRC= false;

      //          /rss/channel/item/tsu:
      // We know we saw the "item" element when we get here; take the next
      ReadXmlNode();
      if ((m_xread.NodeType == XmlNodeType.Element) &&
          (m_xread.Name == S_XML_TYPE))
      {
        // This moves onto the text inside tsu:type, which holds the item's data type.
        ReadXmlNode();
        if (m_xread.NodeType == XmlNodeType.Text)
        {
          // Check the value of the tsu:type element
          string sDatatype= m_xread.Value;

          // Check for a callback; if it's set, apply it; if it's not
          // set, then use all data items returned by the server.
          //
          // This way the Processor can tell what we are "interested in"
          // without knowing anything about the plugin itself.
          if ((m_dlgInterestedInItem == null) ||
              (m_dlgInterestedInItem(sDatatype)))
          {
            // This is of an indeterminate type; check the current type
            switch (sDatatype)
            {
              // Each Process method reads up to and including this item's </item>, so ReadXmlData
              // picks up again at the next sibling.
              case S_XML_MACH_DEPENDS:
              {
                MachDepends mdDepends= ProcessMachDepends();
                if (mdDepends.Valid)
                {
                  // Items are added at the end, so document order is kept.
                  m_listMachDepends.AddLast(mdDepends);
                  bRC= true;
                }
                else
                {
                  // invalid; log the errors stored while parsing
                  LogErrors(mdDepends.ErrorList);
                }
                break;
              }    // S_XML_MACH_DEPENDS

              case S_XML_USER_ALERT:
              {
                // Only a valid Alert is kept; when it is not valid, its own collected errors are
                // logged instead.
                Alert alt= ProcessAlert();
                if (alt.Valid)
                {
                  m_listAlerts.Add(alt);
                  bRC= true;
                }
                else
                {
                  // any errors that occurred are stored in the list
                  LogErrors(alt.ErrorList);
                }
                break;
              }    // S_XML_USER_ALERT

              case S_XML_SW_UPDATE:
              {
                SwUpdate swu= ProcessSwUpdate();
                if (swu.Valid)
                {
                  m_listSwUpdates.Add(swu);
                  bRC= true;
                }
                else
                {
                  // log any errors captured in parsing
                  LogErrors(swu.ErrorList);
                }
                break;
              }    // S_XML_SW_UPDATE

              // For an unknown type, the item's children are not consumed here; ReadXmlData passes
              // over them because their names are not "item".
              default:
              {
                string sError= string.Format("Unrecognized <item> type [{0}]!", sDatatype);
                LogEvent(SeverityLevel.SL_WARNING, sError);
                break;
              }    // default
            }    // swtich (datatype)
          }    // else not interesting
        }    // not a valid node
      }    // not a valid node

      tsTracer.TraceInformation("[ProcessItem] <== bRC [{0}]", bRC);
      return bRC;
    }  // ProcessItem()

    /// <summary>
    /// Extract the items for an Alert object from the XM: data, creating an
    /// instance of it and placing the items in the object. Any potential errors
    /// are logged to the object so a higher level can log them.
    /// </summary>
    /// <returns></returns>
    private Alert ProcessAlert()
    {
      tsTracer.TraceInformation("[ProcessAlert] ==> Node type [{0}] name [{1}] value [{2}]",
                                m_xread.NodeType, m_xread.Name, m_xread.Value);

      // The fields are filled in the order they appear. An element that repeats overwrites the
      // earlier value.
      Alert alt= new Alert();
      // If </item> never appears, this reads to the end of the document.
      while (ReadXmlNode()) 
      {
        if (m_xread.NodeType == XmlNodeType.Element)
        {
          // the fields seen in this type of alert
          //          /rss/channel/item/tsu:data_id
          //          /rss/channel/item/tsu:name
          //          /rss/channel/item/tsu:html_desc
          //          /rss/channel/item/tsu:priority
          //          /rss/channel/item/tsu:posted_date
          //          /rss/channel/item/tsu:updated_date
          //          /rss/channel/item/tsu:depends_show
          string sDataElement= m_xread.Name;

          // Read the value
          ReadXmlNode();
          string sValue= m_xread.Value;
          tsTracer.TraceInformation("Data element value [{0}]", sValue);

          // see if we are interested
          switch (sDataElement)
          {
            case "tsu:data_id":
            {
              alt.DataId= sValue;
              break;
            }    // tsu:data_id

            case "tsu:priority":
            {
              // The text is handed over as it is; converting it and reporting errors is left to
              // Alert, which records problems in its ErrorList.
              alt.SetPriority(sValue);   // converts to a value
              break;
            }    // tsu:priority

            case "tsu:posted_date":
            {
              alt.SetPosted(sValue);
              break;
            }    // tsu:posted_date

            case "tsu:updated_date":
            {
              alt.SetUpdated(sValue);
              break;
            }    // tsu:updated_date

            case "tsu:name":
            {
              alt.Name= sValue;
              break;
            }    // tsu:name

            case "tsu:html_desc":
            {
              alt.HtmlDesc= sValue;
              break;
            }    // tsu:html_desc

            case "tsu:depends_show":
            {
              alt.SetDependsShow(sValue);
              break;
            }    // tsu:depends_show

            // Unknown elements are logged but do not make the Alert invalid. Their value node has
            // already been consumed.
            default:
            {
              string sError= string.Format("[ProcessAlert] Unrecognized data element! [{0}]", sDataElement);
              LogEvent(SeverityLevel.SL_WARNING, sError);
              break;
            }    // default
          }    // switch (data element)
        }    // element
        else if ((m_xread.NodeType == XmlNodeType.EndElement) &&
                 (m_xread.Name == S_XML_ITEM))
        {
          // end of loop
          break;
        }
      }    // while another XML node

      tsTracer.TraceInformation("[ProcessAlert] <== alt [{0}]", alt);
      return alt;
    }    // ProcessAlert()

    /// <summary>
    /// Extract the data from the software update data elements in the XML data
    /// and place them into an SwUpdate object.
    /// </summary>
    /// <returns>struct SwUpdate</returns>
    private SwUpdate ProcessSwUpdate()
    {
      tsTracer.TraceInformation("[ProcessSwUpdate] ==> Node type [{0}] name [{1}] value [{2}]",
                                m_xread.NodeType, m_xread.Name, m_xread.Value);

      // Same reading pattern as ProcessAlert: name, then the next node as its value, until
      // </item>.
      SwUpdate swu= new SwUpdate();
      while(ReadXmlNode()) 
      {
        if (m_xread.NodeType == XmlNodeType.Element)
        {
          // see what element we are in and process only those we are interested in
          //             /rss/channel/item/tsu:
          //          /rss/channel/item/tsu:data_id
          //          /rss/channel/item/tsu:package_url
          //          /rss/channel/item/tsu:priority
          //          /rss/channel/item/tsu:posted_date
          //          /rss/channel/item/tsu:name
          //          /rss/channel/item/tsu:html_desc
          //          /rss/channel/item/tsu:upgrade_cat
          //          /rss/channel/item/tsu:upgrade_ver
          //          /rss/channel/item/tsu:package_hash
          //          /rss/channel/item/tsu:package_size
          //          /rss/channel/item/tsu:reboot_req
          //          /rss/channel/item/tsu:setup_args
          //          /rss/channel/item/tsu:depends_show
          string sDataElement= m_xread.Name;

          // Read the value
          ReadXmlNode();
          string sValue= m_xread.Value;
          tsTracer.TraceInformation("Data element value [{0}]", sValue);

          switch (sDataElement)
          {
            case "tsu:data_id":
            {
              swu.DataId= sValue;
              break;
            }    // tsu:data_id

            case "tsu:package_url":
            {
              swu.PackageUrl= sValue;
              break;
            }    // tsu:package_url

            case "tsu:priority":
            {
              swu.SetPriority(sValue);
              break;
            }    // tsu:priority

            case "tsu:posted_date":
            {
              swu.SetPosted(sValue);
              break;
            }    // tsu:posted_date

            case "tsu:name":
            {
              swu.Name= sValue;
              break;
            }    // tsu:name

            case "tsu:html_desc":
            {
              swu.HtmlDesc= sValue;
              break;
            }    // tsu:html_desc

            case "tsu:upgrade_cat":
            {
              swu.SetCategory(sValue);
              break;
            }    // tsu:upgrade_cat

            case "tsu:upgrade_ver":
            {
              swu.Version= sValue;
              break;
            }    // tsu:upgrade_ver

            case "tsu:package_hash":
            {
              // Hash, size, reboot flag and category arrive as text; SwUpdate converts them and
              // records its own errors.
              swu.SetPackageHash(sValue);
              break;
            }    // tsu:package_hash

            case "tsu:package_size":
            {
              swu.SetPackageSize(sValue);
              break;
            }    // tsu:package_size

            case "tsu:reboot_req":
            {
              swu.SetRebootReq(sValue);
              break;
            }    // tsu:reboot_req

            case "tsu:setup_args":
            {
              swu.SetupArgs= sValue;
              break;
            }    // tsu:setup_args

            case "tsu:depends_show":
            {
              swu.SetDependsShow(sValue);
              break;
            }    // tsu:depends_show

            default:
            {
              string sError= string.Format("[ProcessSwUpdate] Unrecognized data element! [{0}]", sDataElement);
              LogEvent(SeverityLevel.SL_WARNING, sError);
              break;
            }    // default
          }    // switch (data element)
        }    // element
        else if ((m_xread.NodeType == XmlNodeType.EndElement) &&
                 (m_xread.Name == S_XML_ITEM))
        {
          // end of loop
          break;
        }
      }    // while another XML node

      tsTracer.TraceInformation("[ProcessSwUpdate] <== swu [{0}]", swu);
      return swu;
    }    // ProcessSwUpdate()

    /// <summary>
    /// Extract the data from the machine dependency data elements in the XML data
    /// and place them into a MachDepends object.
    /// </summary>
    /// <returns>struct MachDepends</returns>
    private MachDepends ProcessMachDepends()
    {
      tsTracer.TraceInformation("[ProcessMachDepends] ==> Node type [{0}] name [{1}] value [{2}]",
                                m_xread.NodeType, m_xread.Name, m_xread.Value);

      // Same reading pattern as ProcessAlert and ProcessSwUpdate, ending at </item> or at the end
      // of the document.
      MachDepends mdDepends= new MachDepends();
      while(ReadXmlNode()) 
      {
        if (m_xread.NodeType == XmlNodeType.Element)
        {
          // see what element we are in and process only those we are interested in
          //          /rss/channel/item/tsu:data_id
          //          /rss/channel/item/tsu:depends_target
          //          /rss/channel/item/tsu:depends_target_req
          //          /rss/channel/item/tsu:depends_path
          //          /rss/channel/item/tsu:depends_path64
          //          /rss/channel/item/tsu:depends_op
          //          /rss/channel/item/tsu:depends_data
          string sDataElement= m_xread.Name;

          // Read the value
          ReadXmlNode();
          string sValue= m_xread.Value;
          tsTracer.TraceInformation("Data element value [{0}]", sValue);

          switch (sDataElement)
          {
            case "tsu:data_id":
            {
              mdDepends.DataId= sValue;
              break;
            }    // tsu:data_id

            case "tsu:depends_target":
            {
              // Target, target requirement and operator are converted by MachDepends; Path, Path64
              // and Data are stored as plain text.
              mdDepends.SetTarget(sValue);
              break;
            }    // tsu:depends_target

            case "tsu:depends_target_req":
            {
              mdDepends.SetTargetReq(sValue);
              break;
            }    // tsu:depends_target_req

            case "tsu:depends_path":
            {
              mdDepends.Path= sValue;
              break;
            }   // tsu:depends_path

            case "tsu:depends_path64":
            {
              mdDepends.Path64= sValue;
              break;
            }   // tsu:depends_path64

            case "tsu:depends_op":
            {
              mdDepends.SetOp(sValue);
              break;
            }    // tsu:depends_op

            case "tsu:depends_data":
            {
              mdDepends.Data= sValue;
              break;
            }    // tsu:depends_data

            default:
            {
              string sError= string.Format("[ProcessMachDepends] Unrecognized data element! [{0}]", sDataElement);
              LogEvent(SeverityLevel.SL_WARNING, sError);
              break;
            }    // default
          }    // switch (data element)
        }    // element
        else if ((m_xread.NodeType == XmlNodeType.EndElement) &&
                 (m_xread.Name == S_XML_ITEM))
        {
          // end of loop
          break;
        }
      }    // while another XML node

      tsTracer.TraceInformation("[ProcessMachDepends] <== mdDepends [{0}]", mdDepends);
      return mdDepends;
    }    // ProcessMachDepends()

    /// <summary>
    /// Read the next XML element (not an attribute), skipping empty ones. This may
    /// or may not result in more than one read because non-elements such as 
    /// end-of-elements are returned as well as elements by the read() function.
    /// </summary>
    /// <returns>bool; true if another element was read; false if at end of document</returns>
    private bool ReadXmlNode()
    {
      tsTracer.TraceInformation("[ReadXmlNode] ==>");

      bool bRC;
      // Reads forward until it finds a node that is not an empty element. bRC is false only when
      // Read hits the end of the document.
      while (bRC= m_xread.Read())
      {
        tsTracer.TraceInformation("[ReadXmlNode] Node type [{0}] name [{1}] value [{2}]",
                                  m_xread.NodeType, m_xread.Name, m_xread.Value);

        // Anything of interest to us is not empty; skip empty elements
        if (m_xread.IsEmptyElement)
        {
          string sError= string.Format("Skipping empty element [{0}]", m_xread.Name);
          tsTracer.TraceInformation(sError);
        }    // skip in the while
        else if (bRC)
        {
          // This switch only traces the node; every non-empty node, whatever its type, ends the
          // loop and is returned to the caller.
          switch (m_xread.NodeType)
          {
            case XmlNodeType.Document:
            {
              break;
            }    // Document

            case XmlNodeType.Element:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "<{0}>", m_xread.Name);
              break;
            }    // Element

            case XmlNodeType.Text:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "text [" + m_xread.Value + "]");
              break;
            }    // Text

            case XmlNodeType.CDATA:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "<![CDATA[{0}]]>", m_xread.Value);
              break;
            }    // CDATA

            case XmlNodeType.ProcessingInstruction:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "<?{0} {1}?>", m_xread.Name, m_xread.Value);
              break;
            }    // ProcessingInstruction

            case XmlNodeType.Comment:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "<!--{0}-->", m_xread.Value);
              break;
            }    // Comment

            case XmlNodeType.XmlDeclaration:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "<?xml version='1.0'?>");
              break;
            }    // XmlDeclaration

            case XmlNodeType.DocumentType:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "<!DOCTYPE {0} [{1}]", m_xread.Name, m_xread.Value);
              break;
            }    // DocumentType

            case XmlNodeType.EntityReference:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, m_xread.Name);
              break;
            }    // EntityReference

            case XmlNodeType.EndElement:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "</{0}>", m_xread.Name);
              break;
            }    // EndElement

            default:
            {
              tsTracer.TraceEvent(TraceEventType.Verbose, 0, "Unknown nodetype!");
              break;
            }    // default
          }    // end switch

          // Exactly one non-empty node is consumed per successful call.
          break;  // exit the while
        }    // else if read check
      }    // while read

      tsTracer.TraceInformation("[ReadXmlNode] <== bRC [{0}]", bRC);
      return bRC;
    }
  }  // class Processor
}  // namespace QuataTec
