/*
 * Initialize dravalia QuaneLio registry.
 */
using System;
using Microsoft.Win32;

namespace ZALVINIA
{
	/// <summary>
	/// Holds the registry layout as compile-time constants, plus four public methods.
	/// ImportZALVINIAVer rebuilds the version info key, and ImportTSSTSU writes the update-related
	/// keys. WriteRegistry and DeleteRegKeyTree do the registry work under HKEY_CURRENT_USER. The
	/// class keeps no instance state, so any instance can be used and the methods can be called in
	/// any order. The one ordering rule is inside ImportZALVINIAVer.
	/// </summary>
	class InitializeZALVINIARegistry
	{
        #region Fields
        // ZALVINIA info
        const string sName = "dravalia QuaneLio";
        /// <summary>
        /// Relative to HKEY_CURRENT_USER, because every write and delete goes through
        /// Registry.CurrentUser. ImportZALVINIAVer deletes this whole tree, including old
        /// per-version subkeys, before writing it again.
        /// </summary>
        const string sRegZALVINIAInfoPath = "SOFTWARE\\Solvimex\\SOLVIMEX QuaneLio";
        /// <summary>
        /// Value name that receives the caller's version string. The same string also names the
        /// subkey that ImportZALVINIAVer creates directly under this path.
        /// </summary>
        const string sCurrentVersion = "CurrentVersion";
        /// <summary>
        /// Written under the info key itself with the fixed name constant above, not with anything
        /// the caller passes in.
        /// </summary>
        const string sDisplayName = "DisplayName";
        /// <summary>
        /// These two value names go under the per-version subkey, not under the info key, so a
        /// reader has to know the version string to find them.
        /// </summary>
        const string sinstalledsc = "installedsc";
        const string sinstalledst = "installedst";
        /// <summary>
        /// Ints are passed to WriteRegistry as object, so RegistryKey.SetValue stores them as
        /// REG_DWORD. The string constants in this class become REG_SZ. Changing a constant's C#
        /// type changes the kind stored in the registry.
        /// </summary>
        const int ninstalledscValue = 1;
        const int ninstalledstValue = 1;

        // TSU/ZALVINIA
        const string sReg_TSU_ZALVINIA_Path = "SOFTWARE\\Solvimex\\TSU\\ZALVINIA";
        /// <summary>
        /// An int, so it is stored as a DWORD with the value 1.
        /// </summary>
        const string sAccessAgreementAccepted = "AccessAgreementAccepted";
		const int nAccessAgreementAcceptedValue = 1;
		/// <summary>
		/// A string literal, so it is stored as REG_SZ text and not as a DWORD or a boolean. Any
		/// reader has to compare or parse text.
		/// </summary>
		const string sAlreadySendUserRegistion = "AlreadySendUserRegistion";
		const string sAlreadySendUserRegistionValue = "False";
		/// <summary>
		/// The four schedule values share this one fixed text layout. They are written as plain
		/// REG_SZ strings, and nothing here converts them to DateTime, so a reader must parse this
		/// exact text form.
		/// </summary>
		const string sFirstCheckForUpdates = "FirstCheckForUpdates";
		const string sFirstCheckForUpdatesValue = "01/01/0001 00:00:00";
		const string sFirstServiceDate = "FirstServiceDate";
		const string sFirstServiceDateValue = "01/01/0001 00:00:00";
		/// <summary>
		/// Same text form as the other schedule values. Writing it again overwrites whatever a
		/// later run may have stored.
		/// </summary>
		const string sLastCheckForUpdates = "LastCheckForUpdates";
		const string sLastCheckForUpdatesValue = "01/01/0001 00:00:00";
		/// <summary>
		/// Overwritten on every ImportTSSTSU call, so running the import again resets the schedule
		/// to this text.
		/// </summary>
		const string sNextActionDate = "NextActionDate";
		const string sNextActionDateValue = "01/01/0001 00:00:00";
		/// <summary>
		/// A count stored as text. Unlike the TSSV2 status values below, it is not an int, so it
		/// becomes REG_SZ rather than REG_DWORD.
		/// </summary>
		const string sRetryCount = "RetryCount";
		const string sRetryCountValue = "0";

        // TSU/TSSV2
        const string sReg_TSU_TSSV2_Path = "SOFTWARE\\Solvimex\\TSU\\TSSV2";
		/// <summary>
		/// All five TSSV2 values are int zero and become DWORDs. Because SetValue replaces existing
		/// values, each ImportTSSTSU run sets all five back to zero.
		/// </summary>
		const string sCOPCOMPStat = "COPCOMPStat";
		const int nCOPCOMPStatValue = 0;
		/// <summary>
		/// Reset to zero on every import, since nothing in this class reads the old value before
		/// writing.
		/// </summary>
		const string sFirstLaunchFlag = "FirstLaunchFlag";
		const int nFirstLaunchFlagValue = 0;
		const string sTMRCOMPStat = "TMRCOMPStat";
		const int nTMRCOMPStatValue = 0;
		const string sTMRStat = "TMRStat";
		const int nTMRStatValue = 0;
		/// <summary>
		/// Last of the five DWORD zero values under the TSSV2 key.
		/// </summary>
		const string sUploadLog = "UploadLog";
		const int nUploadLogValue = 0;

        // TSU/Updates
        const string sReg_TSU_Updates_Path = "SOFTWARE\\Solvimex\\TSU\\Updates";
		/// <summary>
		/// The leading lowercase s is part of the stored value name in this group. Readers must
		/// look the values up with exactly this spelling.
		/// </summary>
		const string sOemPartNumber = "sOemPartNumber";
		const string sOemPartNumberValue = "";
		/// <summary>
		/// Written verbatim as REG_SZ. A string passed to SetValue is stored as REG_SZ, not
		/// REG_EXPAND_SZ, so a reader receives the literal path text.
		/// </summary>
		const string sPathUpdatesXML = "sPathUpdatesXML";
		const string sPathUpdatesXMLValue = @"C:\ProgramData\Solvimex\ZALVINIA\SolvimexUpdates.xml";
		/// <summary>
		/// Only a value name, with no value of its own. Each of the nine region keys below stores
		/// its own URL under this same name.
		/// </summary>
		const string sUpdatesURL = "sUpdatesURL";

		// publikey
		const string skey00 = "key.00";
		/// <summary>
		/// The five value names used under every region's PubKeys subkey. All nine regions receive
		/// key.00 through key.04, so the nine PubKeys keys share these names.
		/// </summary>
		const string skey01 = "key.01";
		const string skey02 = "key.02";
		const string skey03 = "key.03";
		const string skey04 = "key.04";

        // TAIS
        const string sRegPath_TAIS = "SOFTWARE\\Solvimex\\TSU\\Updates\\TAIS";
		/// <summary>
		/// TAIS region key under Updates. Its URL goes into the sUpdatesURL value on this key,
		/// while its keys go one level deeper in PubKeys, so a reader needs both paths.
		/// </summary>
		const string sUpdatesURL_TAIS = "http://wus.tais.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TAIS_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TAIS\\PubKeys";
		/// <summary>
		/// Each public key is kept as XML RSAKeyValue text, holding a base64 modulus and exponent,
		/// in the form RSA.FromXmlString reads. WriteRegistry stores it as REG_SZ without parsing
		/// it.
		/// </summary>
		const string skey00Value_TAIS = @"<RSAKeyValue><Modulus>0n7M4mCeq1qCmy10z5dyItzUlMt72IMNor1cjWckQgApH3/aGAytE3YLtn4cZTNXLI9rEp4NNyi1oNP4osfYG3GbOguHcL2+6vQ8Shb/CshtfG6o0PL0KSJnPggLLfVLCEl2e+TFFgdV8U1+rjNYXsCOeS2na3Nd9yhEHOvaZUqwVZ7qq7AVXYmQ+l+7VNoC+FeX83/utY6O8ekgKaUSku4+FeQpMTKVrC6wBSw5vmPzNTEPWcsOo6DqxF+jMjz2aoX39CXXZaGyhY4SrUCvZ4yrJ+hvyUWzm8XD+JiRupwBYbgbi+Dl6M2fReZbAtQ+cqdumL/D5A6Ba2xGRvxV4w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		/// <summary>
		/// Same XML text form as key.00. The pairing of constant and value name is fixed only by
		/// the ImportTSSTSU calls.
		/// </summary>
		const string skey01Value_TAIS = @"<RSAKeyValue><Modulus>pu5tJYcwL9rs1N4rF0R2f01iZ1t9I6EyIXF5/K0PDJuyijNj4ZTC7Emm8NrFIR22pTa/hrbGPCdP6s+6QmViXZGw+MsBa5Akv98//yUpLR7VHEurjlWnHGg8n2GRDBhkqOseINFHg9G4O95Xto3LOueOTimF6qAP2EqkPHqQmEWK3XHfI9/OFPhyek8BwZxTPt5pMcNXQ1fUEIBFzegwyxxup///vzOJmSeSi5lNTKqvSFu1PhfsB4oXbfBmov2ewRn+g00o7ZzeBo46W5blqvgbOynrqXJklf6/4a6mKSV2Vt6qKsoXjt/9KvQS9b3opCNU8EIhLrqdX104E0UYOQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TAIS = @"<RSAKeyValue><Modulus>1KrxpP8WfjLXeIW0Mpd+BYtyXekMHPZC88l3XltcMU7rb3iOuCh8xhoebRgg1b6SmAqd/28qWQs5Zr0yuXuzi2ELFDJukhs6kngO35Svmd9lUYkq2MjJ8IVqLzwMFtC7Rj4wwJHVRZTs/beidVLk0QRjEobfdWL6tvdsItuBIVM80zg2PDXJkJEv//uWg9JAqvHL6zHJiX+318Z+6VIUkctY7xl1nkTv1BWAWIHwC71j5bpR81A6hstFc9uzn6p4TWbZ9cFV7azMm/Wz5+tiPDf/AtLwNtUnz/JmkglTQU05x3ZN/Sx0v3hZB5ogcwTKdt6cztDe/mHdh1obFX2dJw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TAIS = @"<RSAKeyValue><Modulus>xQDfwA+PsOidRd+8tNOsFWHf/k9bgA6fWy767XrsqiJeoSrrdeJeY5V6D1VCmUjn8HF1R0YRb7NkUsEuGiH+FA/0XKiiJv2LwJ+B4Is91+qQmO/HtFVm6PYIwY1i1VGuSIq8TxHefReC8AmOUyCVB5Hd2oY3AM4iqCigVgOL+mOa7bzkighg5E7r64xeTaqk32vaQr9EbotXCnyhNoA+4dR+TbOW20cNM9VW6f3Wfj8lcZcotsdhkqc9HCb2fEJSCvXKHykivux0pyqFVtcd9shwvqXY5nmV+6k+f/vWl+B/8Fk+dbYw1SkbMYDogKt0lMhcb4RyvlmiRphWZkcrAQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		/// <summary>
		/// Fifth and last TAIS key, stored under the value name key.04.
		/// </summary>
		const string skey04Value_TAIS = @"<RSAKeyValue><Modulus>uJje+pp6xIQsUC0nOT4y9brnfx1+DCPJDbkQQXrEtx4Ykyw0lgUFgXCOeA9Plr1pNtP9Y6ok0NLDxXwdsAO/0yET/nCOQ9vdzkMXG324nHZ5NKlJ8csUXM/OCGCCvyf4fZX6Lh4YX37Z3KCN44jVFAT00EcORUEIvZJA1iH09qxjoeSh1LTJrhEqvk63Bqu9pJdYRxVFDzxYN/N9dqUwpSBFiE1zxIx67cydJ74Q9yXJ6uEJ3QwWr3puvtqiTVyEJJ02L5qjKoDMOjT9mlCNAV93ofppHi3jVX95m2FHOwqkPbACZZx1wwKAR8KGSSfi836yrh4oSTZXM9rsVyLkKw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TAP
		const string sRegPath_TAP = "SOFTWARE\\Solvimex\\TSU\\Updates\\TAP";
        /// <summary>
        /// TAP uses the same layout as TAIS: the URL goes on the region key, and five key values go
        /// on its PubKeys child.
        /// </summary>
        const string sUpdatesURL_TAP = "http://wus.tap.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TAP_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TAP\\PubKeys";
		/// <summary>
		/// TAP keys are stored as REG_SZ XML text, like every other region's.
		/// </summary>
		const string skey00Value_TAP = @"<RSAKeyValue><Modulus>0s3OyMuzehR1MxLhTqX1oSBTV+mf1nW0meejSKqqGh4cQ4g/Dc7lTwx/lA4uOkaBOmnmrGH/n+Zqxsx2EVIdZG2UyMz/LX1BuqO44uhvdckSpa92rtVF+ryT98VElJr7I8yc5fEFK1gOT3sPIdSmeNRajRGY6lfuPZ4Ou5I5rJ1p0k45cPFi4AA5J5mEhBwPgHBYhtkHIkFIAsbhYIA+80vRzh5RnwIEB5pXCyENb48tSeEtbN3NyjUg6vAbeo62Jrps0lJRhG+sNMlgB60ccWXWysZh/2o2I6Z+R+yj97XksN7Ae0Nafa0/pkGctlsD9ok/rFaHG6QJXvV0qyz4xw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TAP = @"<RSAKeyValue><Modulus>xlO1lSPoQ5NORZ6LxsO7nc6QdqLsCpgjNtx+vqYDm9duE6D8qi5iTET30gk99Wvy+/m0GjYZKdU4+WN6Fn8p0PWxnfnan7aKE1HBey7Dm1MlIRn+R4QtV1p5mtxMfDWKrZJN7uWuqrNQjF1p5eRvuJaOTE/CoegXiRNXYOCnFyNWVDAwR1FlU4LT1tt+zErjqlHJJHfezQszUPptc3qn9lbgFp7V6sNf8MvetXhHkf6XckZphmuQTu3VMYcfbpD2DUHdL+nDunvwbjtGgBOxUNRhKRVcWjY6KHbSv1l0Pj8Tfi9P3Sjd9geq1Sr9VTHkxIE507qblQmxah3HWe4sBQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TAP = @"<RSAKeyValue><Modulus>3h4ukyUmbL1i/TWZYYLQzw0sJNO8r7pw69epQcfxFH6Yuq5IclWBL5NzKyQ284uax1RVwnYEPGH3CkarZv1AJVuGKYHUASLtGE/jO1+RRPTEych8ncJ0k/u7pzT2JU461WIjBso4ki27Yc64fwHYWXRVeDRtC9HSSY/eCF30vwN2cx96nZQ8SgCU2QWyDW2wuBPK6Y6URjhdboRcDcmz9pmqBXlGnoJMIU/vpjcK0b5LCzwl7h918xEm4NPN+xrPuR5PyyuGLQHlKFrTOsb9ifIqfsBLrnwQb7JlKSyfKXx1cn4QtLGbkOBpMl6XaKqmH6mKcrVZJ1JrINNHxGLnlw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TAP = @"<RSAKeyValue><Modulus>1m7W4euGASSgcFLMHx9fSc4Wl9JFWlpeADOU4sauAGjzGDMXqzBttWkpFG0aO3YZAhB0y95tSy354jXjOCbo3LnjWiB+enDFFfqns6l7jqWH0erho05vvEYdu1Kt80r+ZTfQKB2qsoDmmQXDUcJWZqPuwCp93zIFYseTuTFs36ev6UqD2PK8kSeYbsDht9cvCLp4+5r2Qo6nsUtajUG5z62rYPlhZfrIwxQXGUEP+xNUqRTQLpFkvYn+J8+/fLhGM0vkMaj9ePACJIpIyy2XMzCMorAc9MkGoKwHd5wE+1UbaMhw0/sdmYj2nWWlTldBTB7w7peNtZX381D/Vvj8dQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TAP = @"<RSAKeyValue><Modulus>3QeL0aZky08vP10quqx7HTSwQa/IDmZLmgcyQO7NCHaZ4c0wC51WFBC9sZ+Z0A33O7q+p0j2Wgtk6oWDZhTUKyiAlm7/k57KO1xYSll692weGwioxrdjwdP/vqiOZXxt0f9ADLfeJP1tweOh7NavqeW0RikzwGqzOBgVtNLCroc0xaJrVmZENYTonOOUHcKyMUEQ7X0GLxhVArfsowjNULmZbb9fO61d+d8CfVPWZHB2laKmzTf21dF+DuGVpbQggxBmOJWe6vrleXCNysaSlJi2jCpHjYJrK3rCkzT7zpUc4E38Y4I9MTJV/e27r3UiazIxGR3J2kRRPGENdwouQQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TCL
		const string sRegPath_TCL = "SOFTWARE\\Solvimex\\TSU\\Updates\\TCL";
        /// <summary>
        /// TCL region. Its URL and five keys are written by ImportTSSTSU in the same pattern as the
        /// other regions.
        /// </summary>
        const string sUpdatesURL_TCL = "http://wus.tcl.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TCL_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TCL\\PubKeys";
		/// <summary>
		/// TCL's key.00 text, stored unparsed as REG_SZ under the TCL PubKeys key.
		/// </summary>
		const string skey00Value_TCL = @"<RSAKeyValue><Modulus>zNRbOVPmzmDSZpJwCEWBx4aBtZnn5NfcbYBEd+ANoBt2Um2MjRfIIGVGe/wRCC6yN9FwNCwnqrJCr7Ti4+Vka7sfQGxyfzw4o9nU6mqmN39OQX4+anQOXJJldvFh3tzG5j5Dh/gn031TAADth1TDZURa6eQYLydw/uVGduzHUeK5VhzbL2+NK5SaZ/IdiIXVRuC0CKisySZpqi4ibo7vigiX3fJP4muvC1OGEKC76joSbtQA+l0KvI+MnuUiBe5DIlJEnch8XEBUbF2XzMBdVqbdsdPhsujBvGHaEkiZFY6SzKEg2bDPNZ6+kIjuV1Bc4qns2Yx9zHId9k7oI3BOiw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TCL = @"<RSAKeyValue><Modulus>6+bfQAPdWsYkYrxYdzXR62W0f6BM9/vxQXMOkE91kGoGZ5CAlIJFSLZVYiOuU5Dd70W0/pwiPqkrXxXwJ83TU34aI6v4ccRLdrasfd/MvNHG8R0i+ZsmHfe60NrordGhE6MxfAugl/lgT3vj6RTUGo7HCv72LBPYn25LqM1sd4im3pMWjxj9cWojLrc2x6RdpWJ7kym6jBv1rzHe8BSVTlWlMYbIhyYXLP+om3MLolBFtQiRFoHdxbgyUNiwnre0l6jJDesJKNMvzzUT3Zv7+SRgoZml0RkEFI17vOKGM8Gae3ll8k7RuqY4byYhJyDtFsXNFmPiEthCmqN2lMGjJw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TCL = @"<RSAKeyValue><Modulus>5FOO2OY7TY5hrYiJFOFESYSK2DnIHMHEUeSod5O6uidHSAfIHL9bzDGSRYMoTptCZQAYty6mH93l7Qcw2MCy6YcR7hr4cgVMOtZVDM1HG0NftE72PyrYMMcDpLSiK1OAecV1ezTm36jFxdC6nZSwNzM2omxe9z04zqPG3IReFk3i48ztGUxJQagXlZTGSU7kEQOHRihy/WR8l8XcF4xftqgLc3GO4AuB27yGHsYID444gKv94q3cAU8NrxWuHhtkc9yxhJAW4j1z3P5Sro2V2G4IHgv3bpiEpPeE37ciXjs/gJNZDUfBjmOgPQXTXZmPOhAPUzpr2lOcvIM4L/ChtQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TCL = @"<RSAKeyValue><Modulus>3A/ZkWR2ND+CPiRQyRd0BN8dpcGd35E9er/B6uaYiwPrZRgmDp0hyLAVCTuJJ6iruO5ZPNCiX8uWApDDBSHHFvp2j92xb+mdxJlxdn5OqbwQEV1rkJcy3qTQrv02v9sIEc/MbovAuuIpuyDaJKMDAXGD4KfEBl4lC/VzBRbKShm5A92DPtRcSPVbSng+RIhr4K7CLLqnN2BBLTCr1xKROBHxZCw0VNxXPqjs1qLuxBxM1USifPEfwhZRbwmjR0SiOY69sPYpeXJNKVzdHNICKz2D5yzd/xWgsSg78SyP6PPNBABLBNLO5yWdjFk7qaJ4UO2xJVAw1OZFzuibQuOfcw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TCL = @"<RSAKeyValue><Modulus>rNSgrCeLvEMOTUvfXn/pI4GkX/AnBx0EWu9ZzfF2N6Q+oLYT49lawTDIvskEmfs/CO7MfNeGIJpQyAbj2qTLle0rRwqs7dDpHZgh6yXklDrdQJpBiq938XJfOEvJH/IWp97HXb8V0ZvCcTCN3Wkr4/bI4TB8xD0BK81zmADII72oqS4xH8X3JHfslYm7HPSSXZ6xuvuV+7gBFOkzAAzDtjeSMau+zgPiNL7+M0OFqs7S593lu9jQhbcbTWFVip09QGl+3GxI8WzfMjKMuoFOM7PixYbO22HiWAtNNIhANtgoBX+nEL9huwsv1F1Z91l9W795S4XsmBDqRXjDN5wH2w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TDMK
		const string sRegPath_TDMK = "SOFTWARE\\Solvimex\\TSU\\Updates\\TDMK";
        /// <summary>
        /// TDMK region, with the same URL-plus-PubKeys layout.
        /// </summary>
        const string sUpdatesURL_TDMK = "http://wus.tdmk.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TDMK_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TDMK\\PubKeys";
		/// <summary>
		/// TDMK's key.00, stored as XML text like the other regions' keys.
		/// </summary>
		const string skey00Value_TDMK = @"<RSAKeyValue><Modulus>tEbOh9j50OIjsF0y1Ooir0H0523plmeXpQyLkEUuWdctPlOibMz69c1vxIfKsQ8ZQmUlP8fTgdH+fGrJUTxe/uF5dolWa2geop4zqcyHlIwA7sciBpxMJQKBOaR7uAUKdxw//og7o3uC9q8eVG3nodCkr0ceLy0gV2IsSdZwBwWv2Bs8QGc545t3Ios9UYxR1kM93fvAU1eALV4GPUkzj8ktP1MbC4dGYQ4VyzI0AmUqmp1kToTfdgYiygW2P38kdyZ+5bxWMC1cb6s1YLfkzWru21PdlwvsCQ2Go++5dzpwjl1ZoMBQm9fVTbVna5RoU162DQaX2CQBFc40rh5DtQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TDMK = @"<RSAKeyValue><Modulus>xBMyYG6Q5Y2R4cZJSiLz4BS+LyqIgS12DbvImhJDt9bagzZbL6nrRTSzvXnFIcz2SmXY/IjgR7iaB8Ya3G6f0miFqi4DFm43U6p/strbkFXmoKX1RDWC/yYQMNZqrLFUsHytvil/lrJXhUB0grctdI+GBL6uHltv0GVh1if4cPkxMSbbP6mr0EyKeF5ZAYgsIiFqH4bOYsR01EFl3GZe+OjJOMkgt2qV8J4BXX3Y5uFwG875AUAK6Y6qSp/ea7gIVBuzlQhE6O0xytag6HLLKiWpxccXiwQm0rbkCU7gbmaxvrKCK2XierPpFe3z8Ojeu3z0zEr1kUdybLvEny+XtQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TDMK = @"<RSAKeyValue><Modulus>mQnEKiqMW7PszXRNORUtDp/geArjwCUQMi/cA3O+OlUtfUINY0JbqxTC4TiAtLD4VXID6jJtyfwHNk55fPT9+gqoSI/Hek2doZ8WzhTEUQU8YPxuu7ocd99LL1mIB4xrFOBIekROq+vnSF5kKqVZCdGnRTiB+q30y6DZ6MTeoU0RBxkaBnQpzZK0yrIhkjEnnci8Swe94KMjASjw4MVUVYbuFXsz3Qso/i+t5gfqaemabY3H9YgqVblCm05b6rA3+PgTBTBCgyLG2vbqw8N7MwzSaS/bIHJN6VkO0Lltd5q9IW2b7fGV4FzkdXvnQ1XnmW0v90XAOzBkONo21WU7zw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TDMK = @"<RSAKeyValue><Modulus>1Eh56F6NrH5w78s0I7Izyaej8sdTjQLKFwKY3YZgM6rk4r0FpkoLoWJLY/jaZEcD5FzYBi7taxd+dmxYu3SKqFr/y89y4Gd398FuYLQI+Vq4KvR/tmxXoukPIBPDorb0vPYLvr1Z4x9Gjb2UTn+grOIOdVibwsZ3N1GaBnQTXU4cHMzAfGWi5g63H1PtJzd8tprFPPUa7s6s50j/Fv7c5kXJXMXS6BvTGsxQA0L9GaHyNkYJ54UeMm3QT1M+aZwVDcEgexqrj1qkdhVW8qQ4fr0cTKMmM6hcZxT5AaK1N1atwKvMDsGl5aSZPwZ2ryyBi+x8McYQujqjYdeYKDWMRw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TDMK = @"<RSAKeyValue><Modulus>5vEB/XhkqrrMvBVOIu0fLNoKAQYcNjHSNZms/CJOXzkBsH1RLZ5d3wN+4lM/MTGstw5f8+9/MUhejA7iZnGxGFfP6A5LACycufdBpgy+lvTaRkG4c/UlV8gxbGTrgp62keLnEFsRFq4yRAnqqgcGprdTrtHQ0LRcxOlQwHsyZLftgyG3T2xSSfQ2veVL09miO67sC14l4jDlut5e8wiM3zbLWmfAHpjjVzvKJbTJd2BXb8Rb46k5D3e0U7NGkWd0gx/WMq0oXlyrapA82UkTHLj2Sd6yug7XaRlAHGbVKsd32CWwQJQ57yCncKwldAHYO+LY58er345RwWOzFccCvw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TIPL
		const string sRegPath_TIPL = "SOFTWARE\\Solvimex\\TSU\\Updates\\TIPL";
        /// <summary>
        /// TIPL region, with the same layout. Its PubKeys child is created on the first key write
        /// if it does not exist yet.
        /// </summary>
        const string sUpdatesURL_TIPL = "http://wus.tipl.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TIPL_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TIPL\\PubKeys";
		/// <summary>
		/// TIPL's key.00 text. It is stored unparsed, so a malformed string would not be caught
		/// here.
		/// </summary>
		const string skey00Value_TIPL = @"<RSAKeyValue><Modulus>jxH+BEE7Sp6ZkoZegCooy6wREBjLkRzqjcTLGJ8LVrUwhkAtSGWNK1jHJcavwZUzmdzeax/ch68Met00X5MOcA3VJh8FmiQ46kmUNq1jmbg3ORu1mY5QxKTEJVNNlP9U3JOX+wCDv9B52DRlDPxWnSbYZiONQ0W3er8UEaZ2llmLotG8yxf3RTht6dyoCrHBxtv+HPpFk3cEWtfZI7Dtetzj4SLMO47P2d7xdYv42DVJnTjwoE28C9it7ejkAA9SKNGg3SP81QqzrNXbtCZlRSd3MJNtYHzd8nlOj2aZYXCUT5IhD4P8RCWc4Xk610g93jLKKsm7NzxXSVlIdjMneQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TIPL = @"<RSAKeyValue><Modulus>uI8inIvUnZztiYelBtjP9VZ5ES/ezXF0XmDnNMhs5u+D9mikefwGWI79+42oIcY1OrKCGbixS/iDEZeq9Kprg0qhZrYscA0xfJ6/narh5Rp3OrDokdnvCWbF82fpXh6lhOHWMr5UKsnr3ICCx4y9DBWT+uAHZ2QzsteN43QjlfR+L3WxK0s1VCGNLl17J67heNcixxQ+x2pt6gdjweMtk0VVTPS/7CyR1EuM/nhGiM1hUU9pVbbedtQIY7/HkYSLGk71ZwYiSCtpuIs/zEBz/yAyESYKmnTxHzf9Ei9DylJcBaxjgk/gkKpUy12J9dTvB1y2DuDwJ7oMwUllHxqPcQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TIPL = @"<RSAKeyValue><Modulus>jwb11LykKJsbNYEEJswJWNcMiq8mn2N4Uzn6ygO3GQnOyK3jCipIzyQFTg2g6oa4dId0F0BvnQO5+iuoiPs8RioACG1vN4uzfl7AqQZZFEwkL8GvDKjpuQuAovXIoX2p109hvk4j9slghLlaGpCZiV7yWawN1iNXNJzMDhn4QYdwK46m1XnnWZfotDdUzpkFQeu9fm8Wld08AUjjsOXIEscZqpi6I/VQ3jvfMjNwY+MMfJaPvV/b63j7mFhL7f5gOBU+Ulbva/wbfARTs1gsTvxsZkacSnbK7a+gWZxMAcvcUnjVbyJwbWAELQMpmTMYFZW9DFnbKQaQur0gq0Dq3Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TIPL = @"<RSAKeyValue><Modulus>j6lDveon5GE+rgh1tc8TREoOfFgpPbUofCxTYRByRUUYtrVkJbv/ewJR5zUV9m583B1QjYthllz/z4BeQz6T1YctvQJKHS5jd0yHjEuj1VNMzlZW8s2I8ZBc6yjBjtQIASGoxMZoqHUjEFlHHrcX2TYamml0EzxW9viXoadQUssqCnavT0ViHAR0wKBlFrVyRQdRTVVRLOnnCcJ8sDR38eNgznYOLOaeh6iSBn2luDpbNo2Qgl1ElpelTCic1VgAvs1rukhchoH3/FWv/4LJI4yAGIWkVJalB/oZFT9DL6uqGuUxRMR6p3bRg7CTZKKHFn63rXG/PyiV3zYt8AxMQw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TIPL = @"<RSAKeyValue><Modulus>6GOvzDKZkM3fENDPO5vX6x//UDUTadwKvAmjeqUQgQdyaDYY1tfvcIaV+kTuWEQgAyJ5q1+E/hVLLeRXJmTtGvOtjPFxXFFFwatV/Qq3mCOJs13cfNz0XSDh6py34efiBwfKbXthP/EZLClC//DVFMNAD+FGUjUh8VvRFlDo9k1GXNUtgNJpCJCV7nbW5TTZLv4IZsf2X2baHS1qnaTwg/qDF3RoGZBzZAObzH1Gc3vZxGp2hLsJ9b4LH5q0mlIflortXN2NE3IRvI/IpqKvVeoceyu5/7n2ZZch/CZPc/Qol5TX8R/jNPqXX0ZGaSSDmtoFsS2E/YZqJsPR7DRBTw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TJPN
		const string sRegPath_TJPN = "SOFTWARE\\Solvimex\\TSU\\Updates\\TJPN";
        /// <summary>
        /// TJPN region, with the same URL-plus-PubKeys layout as the regions above.
        /// </summary>
        const string sUpdatesURL_TJPN = "http://wus.tjpn.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TJPN_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TJPN\\PubKeys";
		/// <summary>
		/// TJPN's key.00, written under the value name key.00.
		/// </summary>
		const string skey00Value_TJPN = @"<RSAKeyValue><Modulus>282VxDWPudOOUWwriiBU2TrLUftR1nlaFWBgYDaDqIwV8eksKGWQmQPW9OqA7wnM6yK/Y4c8a9DCcjufRGr08dbMahchWyqLBUQ3y5FuEE4pWUAekIVZE3qT0e6At1DS9EZ/S9qBslnA9i0jcPbSRjrV04UhNkB+0kFrM+/OUWcVrbRkBdPVgRjDRNWQb8L/9VLBF3cLp5mG/9SuREW7iDCJ0ZW2DpB/CzrHR2SNpoMcEzvAcjI1eeJcJ9UOEQx5g0oaYQCfPBrKpfY9u//2dXbSmAH9+Fb54Ipa+yoEm3xeit6oIm+Zxk874TBFIK5TZooJfqHkinm3Ypy/RnD1Qw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TJPN = @"<RSAKeyValue><Modulus>y7aV8PGuSrANhk4CiMAPPYxKpoaIgYbe3w7DNL0qYzcUb0Sa4MXWZurN5JOyioA0N0lJFT8ApfkaZ5i9lkFrzuGr3Nx3715wAPMWoCiiZYeaP/sdUBS0ci7M03UiJaPjFS8txmMuwLnl1KJheI9vhBEzJQmvQ9ZEG8tzwJHToOE38MA/pbZ2ZVy8WAua1quPZ0EJKOhab6SVpc/0B0MdCSmNCpVVzuvAN31KvoGRTbPxCnu8Nkkojreh5eLxK6YcxTNULbupVQZTMbM1a5ZjWzqbkhfxSXfHvxJC/a9m6TAgUcNAzpdgyORY0g7DNtnRd6Ktt8YExoN8baz86XhXJw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TJPN = @"<RSAKeyValue><Modulus>p/CmH70+U1gBtu0cGqpdhDcJSTiWia14fxHyfozMhAP5mNxKJH7o352vixSn98k6SL2dJr143r1MOGTRDd07WfGxTkJlfkJ8z+yzatqInranclpb/L29WPcbEZpXyBS+VVmreu5eeayKhzxQhZ8WAo2tzQm3rQWX96OEHwbDXbZgt85QL8CWM8DMAt50na1iX3MjosfcSnHU7FXNrbo5kDIvwD9sR+QmkfO8hC5u0zV131P3r82ku04QtdnGflYcr6XmBfacOx5jj5Ylxmiv+IX/0S5vaps2aCpE3Yfv1w6MUQdr6b4TMsrcIGTMTiyR8qouJ95OJQuk8bnvp7YbeQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TJPN = @"<RSAKeyValue><Modulus>0BnaRDSgQa/otSlG5hHVRnFTENS1bxRJdOD+1guDwWNKYJYoHbTEfF77Zc4l/UgIO9nWWNkiOdTQiNOAtAW/M+i+TuIIVyMJtdh6YPpTx4G7AvkUS1QP3ZKPR7thWooTxGYl/xXAGG4yIaiMJZ0rVhZX5qqS6gfEEMePrxk54rv1Gr2th4FjAu3SenVkbZ/dBZ3wVD4/8gnNkbDndkF+1yS4BBZ+YVeS33T0vA+mGMxB8dKnofChrG+L2VpcV2ebS0z7jir+71CmSPtl/xSR7zPUsYAEjPLpce0ggDsr+HL23IQIMtSNZQVIgHEmgLUUhqrEd07BXBixawzsen9gjQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TJPN = @"<RSAKeyValue><Modulus>rtWrcUr5olx8HLqSDBLDiQpBcDWTP5FbtSoe5czeR8NOhNOa+tVFccX7vC2PyPPK0UpfHkeBY9EuxidklgTb1uDnMpiyRen9m7JDpG45cJJlldVLrgrm2LsRZQddYksSCRDr2h3uvWMbgeTVs19+bARZtBBDT4jktFoEO1A/Cl6bJAmLclP3iDO3pAWJ1eRx5XkDtY5hcQc/iMm7M6v48K/Qe0aq0K6LP66mRjJ0fINtrqWQto3/23Nkjf5xkflqQfVJXdbgURHHfYDoxmz7fHvsMxFRKjh2QmtdS3YOatMdpmEw0wc0pWPBrgm8P7W1rrfhB7Vzj10BtWHhBVsNPQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TPCS
		const string sRegPath_TPCS = "SOFTWARE\\Solvimex\\TSU\\Updates\\TPCS";
        /// <summary>
        /// TPCS region, with the same layout.
        /// </summary>
        const string sUpdatesURL_TPCS = "http://wus.tpcs.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TPCS_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TPCS\\PubKeys";
		/// <summary>
		/// TPCS's key.00 text, stored as REG_SZ.
		/// </summary>
		const string skey00Value_TPCS = @"<RSAKeyValue><Modulus>o5KaJFbYoI7z6My9vWbeCbths94UAXFk6CKfdAHdmK/N3/9uZaaMWT1a26UZBySCWYcPSIL/mWeSEt9RezyL8JSMNmMm2cqfUGFJrI4//vbkOCaGT+/5ztdE8tozFFQJJKRt7t6ftkqs7S0s70RhBpMOcwrZmA1y5Kv2GV/A0VldDU/StBDE6l7RouumN9aRXUiDTc87OlQkjSicwLBVMEy6g6vOToHTuVui0bzQVsn7TJfcKtvhwbwYxkJR38IogzP67OdjGpbFqd9sZfgCtrD2cC9+FW/228ffBYoKTrWQbLaAG0wDjYo4ocfkcfwxBKG4yvNN3zNWjk/qi444zw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TPCS = @"<RSAKeyValue><Modulus>8cL6Z5gjcDlL7MIT1Ig+6C/uVDXzEezJ4O9peV/rPG+8wZhpb3TAAyZl/19vXubz0zpcHChd5v51POgb9KTCBfl+DOgfXEGEGNSpdiGPF+E+fWJQLj0axPUiV5fu5LekEt92KV5uQ1QRH+BXniLtsd+C+Zx0yf6X5HdR/+7c7ygUmFlubBujLWgDVRNLlBNS/zfKJKC44YVLbKRXNdsoUnLcDfcsXnpeW6/tH/6oKDOT1eS18jIlKiwNrU0OR+h/75YZfnzVbuq0qRtiJtMHuNUsyTXNxmuHQ3xqtFaRUjaGGljlvsgJFYJ7J5iF6TtvD5TT0qmZNpCO0QW6Oi54vw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TPCS = @"<RSAKeyValue><Modulus>0HxfBAJrGi2li4jYwwiu1NgmyC0y9AIqgSgU28b8SEfkoiPM1An1cSMXdGR5SuUWkg+q+0PjcnHFcyFpQGJS9A97h4uEZSdzFAui4Sn8M5DSlIFGW7wR7qiDzIajHi/uwTsThU+8EB3bvObaNVBdeycGIyoYt3ks/L+0rlGeN/pWRTFcLr5OAt/y28EYF71QTm/2e6jP4AYaFc/NZZvT+Us+o/B0X7THMi/g88Pp47aiG4DwSLyQypSswq/3rqbM/wQG/qbyPtQCl9uGbyt0DMkBx6ww/UxhRKWLVbdHj+2POjsI1ZLk5fW0rdI2DZwKOTOkfvdFjn+VRRV15Gc9MQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TPCS = @"<RSAKeyValue><Modulus>vXwKMFzamZIReQy0Ont210umYXU4MvBI7hFGMj+3rIy/MaVeymr0aea9qBPotaltexivt22Qz032iZxpMUWlW6PdqESGAU6ttJhJSL+3b4lfIi+CKx1FI4ZUIT7cyjCnV3shkgG42RkSUPeZHoe07qYT0rR91ASY2DeNQ8BXKa55bJ5kxsjhFsgmETeXG5Q4ji3qMyo9mA7sI1pfDEtp/+PEMNSzDwIMPeKawRj6pU/CpRO5NEX5lQxOtZ3qrZ1xE9FAmKOPQbL0GCpYvX2Ov/TNYklNYSEUxCZBFtcfHfGLEFf4F7Sx+7IM9qIF0QqOype272aTVkmzlptnM8M5JQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TPCS = @"<RSAKeyValue><Modulus>ixw573loGyP8YLFMiD503Bb5G0J+ZG0aFcrxkFzAAraD4K0k8eMLXIXaHRjsmMjD8bL7P2goImQF1okGCrEq1yul2ukLCts5RJ884LKiGo+fJK06xoTmsh3X3n04GlTxQ5FR4NMoMgTsNmx9pUzh/HEcTuGU2uLNc+gwmy9Tuf8Hmftygkgdyb4KleN3/zz+yyLsWe/aGzvZHJymFBXhfv0uZZJJCQHhnglZ16/CTqHE3ch9tU55mcHb70FSDahlwMN4l7tms2bsNGAoORQSNb+oc+ET9g+OrPVnsxj1U0cwjIW9HEZCZix5KQRcdZ7zFRyL9nLRyrxSmINp8dO7vw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TRO
		const string sRegPath_TRO = "SOFTWARE\\Solvimex\\TSU\\Updates\\TRO";
        /// <summary>
        /// TRO region key. Readers find the URL by this region key path, since the URL is stored
        /// exactly as given.
        /// </summary>
        const string sUpdatesURL_TRO = "http://wus.teg.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TRO_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TRO\\PubKeys";
		/// <summary>
		/// TRO's key.00, stored under the TRO PubKeys key.
		/// </summary>
		const string skey00Value_TRO = @"<RSAKeyValue><Modulus>5gW4d8KmYtn3O68oZx5ub82DlzDlMoGwwtvrKl05cKVIgwRcl9COyoeXN5IjViobnh19E3MGjfgHuU3JTCWxba6LVD4RA9hG8GycH3hEenO+7NKqOuf+j4Z1RJwNpby7xwIh0PG5NQSFRW126SwIJTFflVRNhi2uR3zAn8Lj0VsSU5RmTwA5Tar+zkiInnQvaBhNTC4tYHkiBGpbBF4IX34tSpplbT6DvIYIaYv2310Ay3ba5tWs2hanUXSL8QmPuTFIEfyqsv+i+kRb9OA/5WFkEBmK+YFP57r0ZNyTRyIix17KuhQeYDujqTzNn6up6WRDu9FL+II3MWgmsszB0w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TRO = @"<RSAKeyValue><Modulus>rx588EDDhSsZrUyi0QW1Z8KaAMaYS+HbDt9h1sHfJL6CZay9tc8V6OWPbULLKG0KCoxTu5+Pq4R35/PfPil5F+Y8UWF0GTk6P4emRVIrrGyqAJiPmexjwKJQFz0PZcJPxgVhuAVdXgGooWkf+2tI9w9kuGY0LpO1aWLzE41QqC/wGYzRxscljvSH+AdfdCvGhr/GSkRpJjwgVzgYjqRV1bFr56xadKFPzsXIgKtsVyVLidyrAnu+16J5hQOGO2UWFudN26aDlIi0fcS+NS+FSdnapePO8Y2UFy/BnhXPBZZ8hWB4tAD2AMQlzkiE6oiE2nmi94xb5efUQ+Q6LA5zzw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TRO = @"<RSAKeyValue><Modulus>wkGpjo+V9NKpaL3d5ogdqrhOet0FeMy5zScrEIf7OwvMF/iPA9HFvWqphiYsEMyPbS6nx23ZYbruhsFZAWpsJX+r/bAbuZgdzqkFOqXHKrKM6Wqf/ahBk9+dv3Dmf8Jytd1EvJRQxY47exNjZmtEqxEgw6QI7gfb2Y1iaQ4uuPOxKzaepsHqW2ZxOCr62NJEKfGN7U7wJj78E/a5PYUmxkmeh30U9F3YJN5XfyBF6Ab+iiUV/Yndy24bnZ2oGxWm08UEetdhBi+r+tq18MlM3P2zWBlXc/BWgTSlWQzPUVV9ATYQXs+LBFtUqLrXLDTd4ogcdiiKjMFzFVYHBdEviw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TRO = @"<RSAKeyValue><Modulus>zx1WcCrKePGp7OXEdlYPcqG4plXySoV4zt679TARfduX5bg/8CZFgrsvkG+Oyi8zFCsouvQZEf4nNCJ8Ic8O1R19kWhENOtSucuegw754gA73oo8L/LRSkdJfcdqlyusoDKw4KUrrCZ8Rj6WTTuoU+kexjE67We4DtdtcGNR+I684O3U/FLdlxLtOnJc3qv34zubp0PWADR2JhfHxFfUsQZHW+ypjPT6Lrc/FMZptSQv7B8c3F/noPF6/CWvwzn85Kf5BeBR+5w2IzgCA9p77jjUKxaUVBptCBAZKpzJ0HJTW3LXVdi87g/EmBecu3zAHty2eKr0gT9GafqwcsTNnQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TRO = @"<RSAKeyValue><Modulus>sn0q1XX23Gg1dgrmU9zj50CLp6fWuFz8On1+60gZN7L42zRGtXqiB0QKXr7ezDj+9cdytuLcjartj6mztxwxp9jEUMNHmVxqMwN86aX0eSYQcjUhpmkieQvbdqJFAuNoUT8L5rjynqoXynSblJX6RM0f0sMrKEAZxVnX0JegGBkv1I9SQmayDB3ZfQj6C9RbIrYfY32xyz+LjQIr+ojJT/wXqwDyPtAnKDGpcXcmfOSy31zD+MH7KRkZwiBY4yHsu3NV+O33AhA37IFLSneW0urDloQHEOfTPo/68eFNUQ5c2g+iD8iyHhuqluXxAitR6U6Wh1ODNVIQxB3WpeKTXQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		// TSP
		const string sRegPath_TSP = "SOFTWARE\\Solvimex\\TSU\\Updates\\TSP";
        /// <summary>
        /// TSP region, the last of the nine written by ImportTSSTSU.
        /// </summary>
        const string sUpdatesURL_TSP = "http://wus.tsp.updates.example/UpdatesWS/Updates.ashx";
        const string sRegPath_TSP_PubKeys = "SOFTWARE\\Solvimex\\TSU\\Updates\\TSP\\PubKeys";
		/// <summary>
		/// TSP's key.00 text, written last among the regions' first keys.
		/// </summary>
		const string skey00Value_TSP = @"<RSAKeyValue><Modulus>ifFWnCsUibIWV4Q+fINBqXmuqRhlF4WC+TOaHK1go69vvPe9U3WDKbVCWr9Kb5Hv2jIfOnyZBPmikGbjbnCiPW9HBG/81cQnKGCnJq6bKa9VEbPcZZUNqq/XhONDzvxb+oHqY4J54OB4JdbXo9Lz36LWghMCAh6H0GzXmB/i0nXb8SFV44Yga+OCzevMarV8eaWedRDhom2sfe2//z3Kfcc6C8tlGYerO2v3zbRRN3zRhfdfz+3nyedWBizChEc7z5YIY4/k0FaBAFEgN5oMHveKBDb87NVnqnwCgh4A05UlH5q8A8yKQvv2i0fz6o+ZwW7G2YMLpeAz4yHPWBMGPw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey01Value_TSP = @"<RSAKeyValue><Modulus>k+6Fz3AfrUSPtbJkTYuj553XNdylsMAxNQUcE0CYFSda5N5OxCRbCUS/6g5kWZoX2uJG1o3K604Y+8cOxB3jUcM8JF4hLt1jupsufo/D18kCr5QfW+uo8EP3vPBLxNpBrHTWKfMymTpoTATsJUizw3iXxO2WLZHkK2VV5BBU5uy51+n6ay8CqIKfeAXPqli8WB1R08iKryh72QDnCbhxbv9y/Uix9WEacJLw+miKk7vONuJo2qCclqE5NMB8srqfc6wUb9ErAeZcUPkk8wQTl2ScFEswI4Vy+6t+YHFsMWUFtvu33aCRQqUt4zDJTWfqcTIkV1K9Vf3VJplZXadKPw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey02Value_TSP = @"<RSAKeyValue><Modulus>qDPBFs+KuU94Z6+rvmrK07FSka9PThFNyyuuwNmLDUeen9pO/f5cltKNTwMpA66mRd2Gaf8MY5+avQ/jMGF0OBl2OxEsXDA0mczH3WrKGr5CGV2oZ6DJzZpHV7MgYBUlf9U+YenbOBa2brzf6yyLBWghBDvktygc2LQY6lSsnajX2SetMk5yK9MygKoxmql5jj+QWn6StXkoty9oVCwtHXhJGGZXI6yCnwfr7mly5bRstgaXjqR+36c4ZySqq3CXTATbXUpvmZXmIwiK+tC6jxeNkxX0MVz/U4tKqb4wQ3LjsR+3uOOk7x/ozSMwJVf7vhRvlo8u3qRNOXIDL1Sx/Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey03Value_TSP = @"<RSAKeyValue><Modulus>gn9xBycCWhIeXQLeuuMH5Wqg3ldeN6fNVkg+rPOSzfav4IeMVEKP1ReYMYmO2L4HeuwDF9Ds9/T2FqkqnJPKo8OvGAYNYfX71co21valNkvEV+G/B63DXKrTCo+h6BfwDsmkwtJzUwVTSeM4soJG/JDmT/ls9gExJjMjxY6z9bYbn28miMi+xSJdfTTgWY1gXOnfh0xNULeLpHfrff4XGnnDabiMYd+BJddmwcEIO4yS3kCwCCZWcc5UJojg1pKhJjCBgLYj2ckstKvfv+owp1yOHMNnZXTiIyl6UEQ0pS/GfyCzruRXoUk+lehNw+FaC6GrOcCG2P/KvQ682KyPbQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		const string skey04Value_TSP = @"<RSAKeyValue><Modulus>lLWFpg23q/1adJ/vMCgnHKYPA4X9tFf+lGScZ30eLNyQ6fcODTWYvpRZbJM6NnjKBmntlltS2Cfw5zOo5g3ei7ktILeq3pIKhRiB5m7MeXLKT5bYysimkOoiRsW5QHUjdvjfcu5v6ny/XsqGlRjipafp4OguTssuhalOHO0uoJaTeeqRt48Ay7QJFKpUZvj2tCW2HQI+S7p3ldjonMzOwwEvKsUYuXAobbr2Hdw27dIKytndnWylyWv8xd/erxDDrFI+pG8avIVTf0+XODdbmUnrcP8oxa9wYZI+Bw0g2ROe7Jjn1C0LTaeeffY9SmL8wigbwnpIYURrW4zgf3eZuw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        #endregion


        /// <summary>
        /// Rebuilds the version info key from scratch. It deletes the tree, writes CurrentVersion
        /// and DisplayName, then sets two flags on a subkey named after the version. For example,
        /// with "2.0" the key gets CurrentVersion="2.0" and subkey 2.0 gets installedsc=1 and
        /// installedst=1. Any subkey left by an earlier version, such as 1.5, is gone because of
        /// the delete. No value is returned, and failures show up only in the log.
        /// </summary>
        public void ImportZALVINIAVer(String sVersion)
        {
            // Must come first, because the writes below recreate the key and a later delete would
            // wipe them. DeleteRegKeyTree swallows errors, so if the delete fails, old version
            // subkeys stay and the method carries on.
            DeleteRegKeyTree(sRegZALVINIAInfoPath);
            // CreateSubKey inside WriteRegistry recreates the just-deleted key, so no separate
            // create step is needed before this write.
            WriteRegistry(sRegZALVINIAInfoPath, sCurrentVersion, sVersion);
            // The display name is always the fixed constant, whatever version is passed.
            WriteRegistry(sRegZALVINIAInfoPath, sDisplayName, sName);
            // The version string becomes a subkey name. For example, "1.2.3" gives
            // ...\QuaneLio\1.2.3. A backslash inside the version would create nested keys instead
            // of one subkey.
            WriteRegistry(sRegZALVINIAInfoPath + "\\" + sVersion, sinstalledsc, ninstalledscValue);
            // Reopens the same version subkey. CreateSubKey returns the existing key rather than
            // failing, so the second flag lands beside the first.
            WriteRegistry(sRegZALVINIAInfoPath + "\\" + sVersion, sinstalledst, ninstalledstValue);

        }
        #region "TSU"
        // TSU registry import
        public void ImportTSSTSU(String sVersion)
		{
			// Writes every TSU default in one pass, in this order: agreement and schedule values,
			// TSSV2 flags, the Updates settings, then each of the nine regions' URL and five
			// public keys. Each write goes through WriteRegistry, which catches and logs its own
			// registry errors. One failed write therefore does not stop the rest, and the caller
			// gets no failure signal besides the log. Values are overwritten, not merged.
			LogHelper.WriteWithMethod("Enter ImportZALVINIARegistry()");

            // TSU/ZALVINIA
            WriteRegistry(sReg_TSU_ZALVINIA_Path, sAccessAgreementAccepted, nAccessAgreementAcceptedValue);
			// Written as REG_SZ because the constant is a string.
			WriteRegistry(sReg_TSU_ZALVINIA_Path, sAlreadySendUserRegistion, sAlreadySendUserRegistionValue);
			// The schedule values that follow are all the same text constant type and are stored
			// as REG_SZ.
			WriteRegistry(sReg_TSU_ZALVINIA_Path, sFirstCheckForUpdates, sFirstCheckForUpdatesValue);
			WriteRegistry(sReg_TSU_ZALVINIA_Path, sFirstServiceDate, sFirstServiceDateValue);
			WriteRegistry(sReg_TSU_ZALVINIA_Path, sLastCheckForUpdates, sLastCheckForUpdatesValue);
			WriteRegistry(sReg_TSU_ZALVINIA_Path, sNextActionDate, sNextActionDateValue);
			// Written as REG_SZ text even though it holds a count.
			WriteRegistry(sReg_TSU_ZALVINIA_Path, sRetryCount, sRetryCountValue);

            // TSU/TSSV2
            WriteRegistry(sReg_TSU_TSSV2_Path, sCOPCOMPStat, nCOPCOMPStatValue);
			// The first TSSV2 write, unnumbered above this one, already created the TSSV2 key, so
			// this call just opens it.
			WriteRegistry(sReg_TSU_TSSV2_Path, sFirstLaunchFlag, nFirstLaunchFlagValue);
			WriteRegistry(sReg_TSU_TSSV2_Path, sTMRCOMPStat, nTMRCOMPStatValue);
			WriteRegistry(sReg_TSU_TSSV2_Path, sTMRStat, nTMRStatValue);
			// Last TSSV2 value. Every value in this group is a DWORD set to zero.
			WriteRegistry(sReg_TSU_TSSV2_Path, sUploadLog, nUploadLogValue);

            // TSU/Updates
			WriteRegistry(sReg_TSU_Updates_Path, sOemPartNumber, sOemPartNumberValue);
			// Goes on the Updates parent key. The region keys below are created as its children.
			WriteRegistry(sReg_TSU_Updates_Path, sPathUpdatesXML, sPathUpdatesXMLValue);

            // TAIS
            WriteRegistry(sRegPath_TAIS, sUpdatesURL, sUpdatesURL_TAIS);
            // CreateSubKey creates any missing parent, so the PubKeys child would be created even
            // if the region's URL write had failed.
            WriteRegistry(sRegPath_TAIS_PubKeys, skey00, skey00Value_TAIS);
            WriteRegistry(sRegPath_TAIS_PubKeys, skey01, skey01Value_TAIS);
            WriteRegistry(sRegPath_TAIS_PubKeys, skey02, skey02Value_TAIS);
            WriteRegistry(sRegPath_TAIS_PubKeys, skey03, skey03Value_TAIS);
            // Last TAIS key. The next block repeats the same six writes for TAP.
            WriteRegistry(sRegPath_TAIS_PubKeys, skey04, skey04Value_TAIS);

			// TAP
			WriteRegistry(sRegPath_TAP, sUpdatesURL, sUpdatesURL_TAP);
			// TAP keys are written one value at a time, and each call opens and closes the PubKeys
			// key again.
			WriteRegistry(sRegPath_TAP_PubKeys, skey00, skey00Value_TAP);
			WriteRegistry(sRegPath_TAP_PubKeys, skey01, skey01Value_TAP);
			WriteRegistry(sRegPath_TAP_PubKeys, skey02, skey02Value_TAP);
			WriteRegistry(sRegPath_TAP_PubKeys, skey03, skey03Value_TAP);
			// Last TAP key.
			WriteRegistry(sRegPath_TAP_PubKeys, skey04, skey04Value_TAP);

			// TCL
			WriteRegistry(sRegPath_TCL, sUpdatesURL, sUpdatesURL_TCL);
			// TCL keys follow the same pattern: key.00 through key.04 under the TCL PubKeys key.
			WriteRegistry(sRegPath_TCL_PubKeys, skey00, skey00Value_TCL);
			WriteRegistry(sRegPath_TCL_PubKeys, skey01, skey01Value_TCL);
			WriteRegistry(sRegPath_TCL_PubKeys, skey02, skey02Value_TCL);
			WriteRegistry(sRegPath_TCL_PubKeys, skey03, skey03Value_TCL);
			// Last TCL key.
			WriteRegistry(sRegPath_TCL_PubKeys, skey04, skey04Value_TCL);

			// TDMK
			WriteRegistry(sRegPath_TDMK, sUpdatesURL, sUpdatesURL_TDMK);
			// TDMK keys, written under TDMK PubKeys.
			WriteRegistry(sRegPath_TDMK_PubKeys, skey00, skey00Value_TDMK);
			WriteRegistry(sRegPath_TDMK_PubKeys, skey01, skey01Value_TDMK);
			WriteRegistry(sRegPath_TDMK_PubKeys, skey02, skey02Value_TDMK);
			WriteRegistry(sRegPath_TDMK_PubKeys, skey03, skey03Value_TDMK);
			// Last TDMK key.
			WriteRegistry(sRegPath_TDMK_PubKeys, skey04, skey04Value_TDMK);

			// TIPL
			WriteRegistry(sRegPath_TIPL, sUpdatesURL, sUpdatesURL_TIPL);
			// TIPL keys, written under TIPL PubKeys.
			WriteRegistry(sRegPath_TIPL_PubKeys, skey00, skey00Value_TIPL);
			WriteRegistry(sRegPath_TIPL_PubKeys, skey01, skey01Value_TIPL);
			WriteRegistry(sRegPath_TIPL_PubKeys, skey02, skey02Value_TIPL);
			WriteRegistry(sRegPath_TIPL_PubKeys, skey03, skey03Value_TIPL);
			// Last TIPL key.
			WriteRegistry(sRegPath_TIPL_PubKeys, skey04, skey04Value_TIPL);

			// TJPN
			WriteRegistry(sRegPath_TJPN, sUpdatesURL, sUpdatesURL_TJPN);
			// TJPN keys, written under TJPN PubKeys.
			WriteRegistry(sRegPath_TJPN_PubKeys, skey00, skey00Value_TJPN);
			WriteRegistry(sRegPath_TJPN_PubKeys, skey01, skey01Value_TJPN);
			WriteRegistry(sRegPath_TJPN_PubKeys, skey02, skey02Value_TJPN);
			WriteRegistry(sRegPath_TJPN_PubKeys, skey03, skey03Value_TJPN);
			// Last TJPN key.
			WriteRegistry(sRegPath_TJPN_PubKeys, skey04, skey04Value_TJPN);

			// TPCS
			WriteRegistry(sRegPath_TPCS, sUpdatesURL, sUpdatesURL_TPCS);
			// TPCS keys, written under TPCS PubKeys.
			WriteRegistry(sRegPath_TPCS_PubKeys, skey00, skey00Value_TPCS);
			WriteRegistry(sRegPath_TPCS_PubKeys, skey01, skey01Value_TPCS);
			WriteRegistry(sRegPath_TPCS_PubKeys, skey02, skey02Value_TPCS);
			WriteRegistry(sRegPath_TPCS_PubKeys, skey03, skey03Value_TPCS);
			// Last TPCS key.
			WriteRegistry(sRegPath_TPCS_PubKeys, skey04, skey04Value_TPCS);

			// TRO
			WriteRegistry(sRegPath_TRO, sUpdatesURL, sUpdatesURL_TRO);
			// TRO keys, written under TRO PubKeys.
			WriteRegistry(sRegPath_TRO_PubKeys, skey00, skey00Value_TRO);
			WriteRegistry(sRegPath_TRO_PubKeys, skey01, skey01Value_TRO);
			WriteRegistry(sRegPath_TRO_PubKeys, skey02, skey02Value_TRO);
			WriteRegistry(sRegPath_TRO_PubKeys, skey03, skey03Value_TRO);
			// Last TRO key.
			WriteRegistry(sRegPath_TRO_PubKeys, skey04, skey04Value_TRO);

			// TSP
			WriteRegistry(sRegPath_TSP, sUpdatesURL, sUpdatesURL_TSP);
			// TSP keys, the final region block.
			WriteRegistry(sRegPath_TSP_PubKeys, skey00, skey00Value_TSP);
			WriteRegistry(sRegPath_TSP_PubKeys, skey01, skey01Value_TSP);
			WriteRegistry(sRegPath_TSP_PubKeys, skey02, skey02Value_TSP);
			WriteRegistry(sRegPath_TSP_PubKeys, skey03, skey03Value_TSP);
			// Last registry write of the import. Nine regions times six writes each gives 54
			// region writes.
			WriteRegistry(sRegPath_TSP_PubKeys, skey04, skey04Value_TSP);

			// Reached even after failed writes, because WriteRegistry catches the exceptions from
			// its registry calls.
			LogHelper.WriteWithMethod("Leave ImportZALVINIARegistry()");
		}

        // Regsitry write
        public void WriteRegistry(String sRegPath, String sRegKeyName, Object objRegKeyValue)
		{
			// Opens or creates the key on each call. No handle is cached between calls, so each
			// value write costs one open and one close.
			RegistryKey rk = null;
			// Everything that touches the registry sits inside this try, so errors from
			// CreateSubKey and SetValue both reach the same catch.
			try
			{
				// Opens the key under HKEY_CURRENT_USER for writing if it exists, and otherwise
				// creates it with any missing parents. For example, a first write to
				// Updates\TAIS\PubKeys creates Updates, TAIS and PubKeys as needed.
				rk = Registry.CurrentUser.CreateSubKey(sRegPath);

				// If no key object comes back, nothing is written and the method returns without
				// logging.
				if (rk != null)
				{
					// SetValue picks the registry kind from the runtime type: a boxed int becomes
					// REG_DWORD and a string becomes REG_SZ. An existing value with the same name
					// is replaced. A null value makes SetValue throw, and the catch below logs
					// that.
					rk.SetValue(sRegKeyName, objRegKeyValue);
					// Releases the handle after each single write. If SetValue throws, execution
					// jumps to the catch before this line runs.
					rk.Close();
				}
			}
			catch (Exception e)
			{
				// Catches every exception type, such as denied access or a null value, writes it
				// to the log and returns normally. Callers never see the failure.
				LogHelper.WriteException(e);
			}
		}
        #endregion




        //----------------------------------------------------------------
        //      Delete a registry sub key tree   
        public void DeleteRegKeyTree(String sRegPath)
        {
            // Removes the key and all of its subkeys under HKEY_CURRENT_USER. Errors are logged,
            // and nothing is returned to the caller.
            try
            {
                // The false argument makes a missing key a no-op instead of an ArgumentException,
                // so a run where the key does not exist yet goes ahead normally.
                Registry.CurrentUser.DeleteSubKeyTree(sRegPath, false);
            }
            catch (Exception e)
            {
                // Other failures, such as denied access, are logged and swallowed.
                // ImportZALVINIAVer then writes over whatever remains.
                LogHelper.WriteException(e);
            }
        }
    }

}
