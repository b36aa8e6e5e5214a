using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ElvoNex;
using GlobaleDefinitionen;

namespace Implementationen
{
	/// <summary>
	/// Wraps an XmlWriter so every write failure is logged and collected in a FehlerObjekt instead
	/// of thrown; callers must inspect the returned object.
	/// </summary>
	public class XmlDateiSchreiber: IXmlDateiSchreiber
    {
        private XmlWriter _XmlWriter;
        private XmlWriterSettings _XmlWriterSettings;
        private readonly IVerzeichnisBasisOperationen _VerzeichnisBasisOperationen;
        private readonly IDateiBasisOperationen _DateiBasisOperationen;
        private string _Dateiname;
        private ServerParameter _ServerParameter;
        private FehlerObjekt _Fehler;

        /// <summary>
        /// Gets or sets a value indicating whether to do character checking.
        /// </summary>
        /// <returns>
        ///     true to do character checking; otherwise false. The default is true.
        /// </returns>
        public bool CheckCharacters { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether XmlWriter.Close() also closes the 
        ///     underlying stream or System.IO.TextWriter object.
        /// </summary>
        /// <returns>
        ///     true to also close the underlying stream or System.IO.TextWriter object when 
        ///     XmlWriter.Close() is called; otherwise, false. The default is false.
        /// </returns>
        public bool CloseOutput { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the level of conformance the XmlWriter should 
        ///     enforce.
        /// </summary>
        /// <returns>
        ///     An System.Xml.ConformanceLevel value. The default is Document.
        /// </returns>
        public ConformanceLevel ConformanceLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the XmlWriter class should indent elements.
        /// </summary>
        /// <returns>
        ///     true to write individual elements on new lines and indent; false to not write 
        ///     new lines or perform any indenting. The default is true.
        /// </returns>
        public bool Indent { get; set; }

        /// <summary>
        /// Gets or sets the character string to use when indenting. This setting is used 
        ///     when the System.Xml.XmlWriterSettings.Indent property is set to true.
        /// </summary>
        /// <returns>
        ///     The character string to use when indenting. The default is a tab. This 
        ///     property cannot be set to null.
        /// </returns>
        public string IndentChars { get; set; }

        /// <summary>
        /// Gets or sets the type of text encoding to use. Note that the XmlWriter object 
        ///     does not provide an implementation for this property, and does not perform 
        ///     any character conversions. A developer may use this property to pass text encoding 
        ///     information to an XmlWriter implementation.
        /// </summary>
        /// <returns>
        ///     The text encoding to use. The default is an System.Text.Encoding object whose 
        ///     System.Text.Encoding.EncodingName property is equal to utf-8.
        /// </returns>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Gets or sets the character string to use for new lines. This property is only 
        ///     used when the System.Xml.XmlWriterSettings.Indent property is set to true. The XmlTextWriter implementation only uses this setting to write new 
        ///     lines when it is writing to a file or stream. It does not apply this setting 
        ///     when it is writing to an XmlWriter object or to a string. Each new line will 
        ///     contain the specified NewLineChars, optionally followed by the appropriate 
        ///     level of indenting characters as specified by the System.Xml.XmlWriterSettings.IndentChars setting.
        /// </summary>
        /// <returns>
        ///     The character string to use for new lines. Valid values are carriage return 
        ///     (\r), line feed (\n), carriage return followed by a line feed (\r\n) or any 
        ///     other valid characters that are separated by a \r\n combination. The default 
        ///     is \r\n (carriage return followed by a line feed). This property cannot be 
        ///     set to null.
        /// </returns>
        public string NewLineChars { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the newline handling behavior.
        /// </summary>
        /// <returns>
        ///     A System.Xml.NewLineHandling enumeration value. The default is Entitize.
        /// </returns>
        public NewLineHandling NewLineHandling { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to write attributes on a new line.
        /// </summary>
        /// <returns>
        ///     true to write attributes on individual lines; otherwise 
        ///     false. The default is false.
        /// </returns>
        public bool NewLineOnAttributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the XmlWriter should write the XML declaration.
        /// </summary>
        /// <returns>
        ///     true if writing the XML declaration is suppressed; otherwise false. The default 
        ///     is false.
        /// </returns>
        public bool OmitXmlDeclaration { get; set; }

        /// <summary>
        /// Gets the System.Xml.WriteState of the writer.
        /// </summary>
        /// <returns>
        ///     One of the System.Xml.WriteState values.
        /// </returns>
        public WriteState WriteState => _XmlWriter?.WriteState ?? WriteState.Error;

        /// <summary>
        /// Gets the current xml:lang scope.
        /// </summary>
        /// <returns>
        /// The current xml:lang scope.
        /// </returns>
        public String XmlLang => _XmlWriter == null ? String.Empty : _XmlWriter.XmlLang;

        /// <summary>
        /// Gets an System.Xml.XmlSpace representing the current xml:space scope.
        /// </summary>
        /// <returns>
        /// An System.Xml.XmlSpace representing the current xml:space scope.
        ///
        ///     Value
        ///     Meaning
        ///     Default
        ///     Default XML space
        ///     Preserve
        ///     Preserve XML space
        ///     None
        ///     No XML space
        /// </returns>
        public XmlSpace? XmlSpace => _IstXmlWriterGueltig() 
			? (XmlSpace?)_XmlWriter.XmlSpace 
			: null;

		/// <summary>
		/// Uses the real directory and file operations; the second constructor lets tests pass
		/// replacements.
		/// </summary>
		public XmlDateiSchreiber()
            : this(new VerzeichnisBasisOperationen(), new DateiBasisOperationen())
        {

        }

        public XmlDateiSchreiber(IVerzeichnisBasisOperationen verzeichnisBasisOperationen,
                                 IDateiBasisOperationen dateiBasisOperationen)
        {
            _VerzeichnisBasisOperationen = verzeichnisBasisOperationen;
            _DateiBasisOperationen = dateiBasisOperationen;
            _Fehler = new FehlerObjekt();
            _SetDefaultSettings();
        }

        /// <summary>
        /// Throws only for a null server parameter or blank file name; every later problem comes
        /// back in the returned error object. Any existing file is deleted before writing.
        /// </summary>
        public FehlerObjekt ErstelleDatei(ServerParameter serverParameter, String dateiname)
        {
            // Must run first: it sets the file name, server parameter and a fresh error list that
            // the checks below rely on.
            _PruefParameter(serverParameter,dateiname);

            // A writer still open from an earlier file is closed first, so its file is released.
            _XmlWriter?.Close();

            if (!_PruefeVerzeichnis())
            {
                return _Fehler;
            }

            if (!_PruefeDatei())
            {
                return _Fehler;
            }

            // Settings are copied from the properties only here, so property changes after this
            // call have no effect on the open file.
            _ErstelleSettings();

            try
            {
                _XmlWriter = XmlWriter.Create(_Dateiname, _XmlWriterSettings);

                _XmlWriter.WriteStartDocument();
            }
            catch (Exception exception)
            {
                LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                _Fehler.Add(new Fehler
                {
                    Fehlermeldung = String.Format("Fehler beim Erstellen der Datei: {0}", exception.Message)
                });
            }

            return _Fehler;
        }

        /// <summary>
        /// Does nothing if the writer is missing; a writer in the error state, already or after a
        /// failed end of the document, is only closed, so its file is released.
        /// </summary>
        public FehlerObjekt EndDocumentAndClose()
        {
            if (_IstXmlWriterGueltig())
            {
                _SchliesseDokument();
            }

            if (_XmlWriter?.WriteState == WriteState.Error)
            {
                _XmlWriter.Close();
            }

            return _Fehler;
        }

        private void _SchliesseDokument()
        {
            try
            {
                _XmlWriter.WriteEndDocument();
                _XmlWriter.Flush();
                _XmlWriter.Close();
            }
            catch (Exception exception)
            {
                LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                _Fehler.Add(new Fehler
                {
                    Fehlermeldung = String.Format("Fehler beim Schliessen des Dokumentes: {0}", exception.Message)
                });
            }
        }

        public FehlerObjekt Flush()
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.Flush();
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei Flush: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            // Reached when ErstelleDatei was not called or a previous write left the writer in the
            // error state.
            _KeinXmlWriterFehler("Flush");

            return _Fehler;
        }

        public FehlerObjekt WriteStartElement(String prefix,
                                              String localName,
                                              String ns)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteStartElement(prefix, localName, ns);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteStartElement: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteStartElement");

            return _Fehler;
        }

        public FehlerObjekt WriteStartElement(String localName,
                                              String ns)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteStartElement(localName, ns);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteStartElement: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteStartElement");

            return _Fehler;
        }

		/// <summary>
		/// Once the writer is in the error state every later write is refused, so one failure stops
		/// the rest of the document.
		/// </summary>
		bool _IstXmlWriterGueltig()
		{
			return _XmlWriter != null 
                   && _XmlWriter.WriteState != WriteState.Error;
		}

		public FehlerObjekt WriteStartElement(String localName)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteStartElement(localName);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteStartElement: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteStartElement");

            return _Fehler;
        }

        public FehlerObjekt WriteValue(String wert)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteValue(wert);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteValue: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteValue");

            return _Fehler;
        }

        public FehlerObjekt WriteEndElement()
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteEndElement();
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteEndElement: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteEndElement");

            return _Fehler;
        }

        public FehlerObjekt WriteComment(String text)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteComment(text);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteComment: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteComment");

            return _Fehler;
        }

        public FehlerObjekt WriteDocType(String name,
                                         String pubid,
                                         String sysid,
                                         String subset)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteDocType(name, pubid, sysid, subset);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteDocType: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteDocType");

            return _Fehler;
        }

        public FehlerObjekt WriteAttributeString(String localName,
                                                 String value)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteAttributeString(localName, value);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteAttributeString: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteAttributeString");

            return _Fehler;
        }

        public FehlerObjekt WriteAttributeString(String prefix,
                                                 String localName,
                                                 String ns,
                                                 String value)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteAttributeString(prefix, localName, ns, value);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteAttributeString: {0}", exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteAttributeString");

            return _Fehler;
        }

        public FehlerObjekt WriteElementString(String localName,
                                               String value)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    // Control characters are stripped first because CheckCharacters would
                    // otherwise make the writer throw on them.
                    _XmlWriter.WriteElementString(localName, _EntferneUngueltigeZeichen(value));
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, ComputerRollen.IPOS.ToString());

                    // Nulls are replaced only so the message text can be formatted.
                    if (localName == null)
                    {
                        localName = String.Empty;
                    }

                    if (value == null)
                    {
                        value = String.Empty;
                    }

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteElementString: {0} =  {1} : {2}", localName, value, exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteElementString");

            return _Fehler;
        }

        public FehlerObjekt WriteElementString(String prefix,
                                               String localName,
                                               String ns,
                                               String value)
        {
            if (_IstXmlWriterGueltig())
            {
                try
                {
                    _XmlWriter.WriteElementString(prefix, localName, ns, _EntferneUngueltigeZeichen(value));
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    if (localName == null)
                    {
                        localName = String.Empty;
                    }

                    if (value == null)
                    {
                        value = String.Empty;
                    }

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung = String.Format("Fehler bei WriteElementString: {0} =  {1} : {2}", localName, value, exception.Message)
                    });
                }

                return _Fehler;
            }

            _KeinXmlWriterFehler("WriteElementString");

            return _Fehler;
        }

        /// <summary>
        /// These match the XmlWriterSettings defaults except Indent, which is switched on here.
        /// </summary>
        private void _SetDefaultSettings()
        {
            CheckCharacters = true;
            ConformanceLevel = System.Xml.ConformanceLevel.Document;
            Indent = true;
            IndentChars = "\t";
            Encoding = Encoding.UTF8;
            NewLineChars = "\r\n";
            NewLineHandling = NewLineHandling.Entitize;
            NewLineOnAttributes = false;
            OmitXmlDeclaration = false;
        }

        private void _ErstelleSettings()
        {
            _XmlWriterSettings = new XmlWriterSettings
                                 {
                                     CheckCharacters = CheckCharacters,
                                     ConformanceLevel = ConformanceLevel,
                                     Indent = Indent,
                                     IndentChars = IndentChars,
                                     NewLineChars = NewLineChars,
                                     NewLineHandling = NewLineHandling,
                                     NewLineOnAttributes = NewLineOnAttributes,
                                     OmitXmlDeclaration = OmitXmlDeclaration,
                                     Encoding = Encoding
                                 };
        }

        /// <summary>
        /// Deletes an existing file so the new document starts empty; a failed delete stops file
        /// creation.
        /// </summary>
        private bool _PruefeDatei()
        {
            try
            {
                _DateiBasisOperationen.DateiLoeschen(_Dateiname);
            }
            catch (Exception exception)
            {
                LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                _Fehler.Add(new Fehler
                {
                    Fehlermeldung =
                        String.Format("Fehler beim DateiLoeschen: {0}", exception.Message)
                });

                return false;
            }

            return true;
        }

        /// <summary>
        /// A name without a directory part means the working directory, so nothing needs creating.
        /// </summary>
        private bool _PruefeVerzeichnis()
        {
            String verzeichnis = _VerzeichnisBasisOperationen.BestimmeVerzeichnis(_Dateiname);

            if (String.IsNullOrWhiteSpace(verzeichnis))
            {
                return true;
            }

            if (!_VerzeichnisBasisOperationen.ExistiertDasVerzeichnis(verzeichnis))
            {
                try
                {
                    _VerzeichnisBasisOperationen.ErstelleVerzeichnis(verzeichnis);
                }
                catch (Exception exception)
                {
                    LogSchreiber.SchreibeException(exception, _ServerParameter.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString());

                    _Fehler.Add(new Fehler
                    {
                        Fehlermeldung =
                            String.Format("Fehler beim ErstelleVerzeichnis: {0}, {1}", verzeichnis, exception.Message)
                    });

                    return false;
                }
            }

            return true;
        }

        private void _KeinXmlWriterFehler(String methode)
        {
            String keinXmlWriter = String.Format("Kein XmlWriter bei {0}.", methode);

            // The message text is only added to the error list; the log entry carries the method
            // name.
            LogSchreiber.SchreibeLogEintrag(LogLevel.Error, methode, _ServerParameter?.UserId, GlobaleDefinitionen.ComputerRollen.IPOS.ToString(), null);

            _Fehler.Add(keinXmlWriter);
        }

        /// <summary>
        /// Also resets the error list, so each new file starts with no errors from an earlier one.
        /// </summary>
        private void _PruefParameter(ServerParameter serverParameter, string dateiname)
        {
            if (serverParameter == null)
            {
                throw new ArgumentNullException("serverParameter");
            }

            if (String.IsNullOrWhiteSpace(dateiname))
            {
                throw new ArgumentNullException("dateiname");
            }

            _Dateiname = dateiname;
            _ServerParameter = serverParameter;
            _Fehler = new FehlerObjekt();
        }

        /// <summary>
        /// Removes the control characters XML 1.0 forbids, keeping tab, line feed and carriage
        /// return (0x09, 0x0A, 0x0D); null passes through.
        /// </summary>
        private static string _EntferneUngueltigeZeichen(string strIn)
        {
            return strIn == null ? null
                       : Regex.Replace(strIn, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "");
        }

    }
}
