/*
 * Runs the data layer end to end against the practice database given as the single argument. It
 * creates the shared and practice HL7 tables, opens a connection on a CPatientDemographics and
 * gives it a fresh CAdvantage as Parent. For each chart number from GetPatientList it fills a new
 * Patient set and prints its rows, collecting distinct attending provider codes. Finally it prints
 * each of those providers that GetProviderInfo finds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CrossProduct.Common;
using CrossProduct.Common.DataSets;
using HL7.DataLayer.AdvantageDL;

namespace Example
{
    /// <summary>
    /// The host's part, on the practice database whose path is the argument: makes the HL7
    /// tables, prints each patient as GetPatient fills it in, then each attending provider's info.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Returns exit code 1 for a wrong argument count; 0 is returned only after every
            // patient and provider has been printed.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <practice database path>");
                return 1;
            }
            // The blank user and password go into the connection string below as empty quoted
            // values.
            CLoginInfo login = new CLoginInfo { User = "", Pass = "", Server = args[0], ServerType = "ADS_LOCAL_SERVER" };
            AdsCreateTables tables = new AdsCreateTables();
            tables.CreateSharedHL7Tables(login);
            tables.CreateHL7Tables(login);

            CPatientDemographics pdem = CPatientDemographics.GetPDem();
            pdem.SetConnection(String.Format("Data Source = \"{0}\"; User ID = \"{1}\"; Password = \"{2}\"; TableType = ADT; ServerType = {3}",
                login.Server, login.User, login.Pass, login.ServerType));
            // A new CAdvantage has ConnectionType Other, EnableMapping null and empty SharedDb
            // tables.
            pdem.Parent = new CAdvantage();

            StringCollection patients = new StringCollection();
            pdem.GetPatientList(patients);
            List<string> attending = new List<string>();
            foreach (string chartNumber in patients)
            {
                // A new set is made for each patient, so rows from one patient never reach the
                // next.
                Patient ds = new Patient();
                pdem.GetPatient(chartNumber, -1, ds);
                // Rows[0] throws IndexOutOfRangeException if GetPatient added no patient row; if
                // it added several, only the first is printed.
                Patient.PatientTblRow p = (Patient.PatientTblRow)ds.PatientTbl.Rows[0];
                Console.WriteLine($"Patient {p.PatientID}: {p.Last_Name}^{p.First_Name}^{p.Middle_Initial}, {p.Sex}, born {p.Birth_Date:yyyy-MM-dd}, " +
                    $"{p.Address_1}, {p.City} {p.State} {p.Zip_Code}, home {p.Home_Phone}, work {p.Work_Phone}");
                Console.WriteLine($"  Case {p.CaseID}: attending {p.Attending_Provider}, referring {p.Referring_Provider}, guarantor {p.Guarantor}, " +
                    $"insured {p.Primary_Insurance_PolicyHolder_Name} ({p.Primary_Insurance_Relation})");
                foreach (Patient.InsuranceTblRow i in ds.InsuranceTbl.Rows)
                    Console.WriteLine($"  Insurer {i.Code}: {i.Name}, {i.City} {i.State}, phone {i.Phone}, policy {i.Policy_Number}, group {i.Group_Number}, " +
                        $"{i.Plan_Effective_Date:yyyy-MM-dd} to {i.Plan_Expiration_Date:yyyy-MM-dd}");
                foreach (Patient.ProviderTblRow d in ds.ProviderTbl.Rows)
                    Console.WriteLine($"  Provider {d.ProviderID}: {d.Last_Name}, {d.First_Name} {d.Credentials}");
                foreach (Patient.GuarantorTblRow g in ds.GuarantorTbl.Rows)
                    Console.WriteLine($"  Guarantor {g.GuarantorID}: {g.Last_Name}^{g.First_Name}^{g.Middle_Initial}, {g.Address_1}, {g.City} {g.State} {g.Zip_Code}");
                // Blank codes are skipped and each code is kept once, so every provider is looked
                // up a single time, in first-seen order.
                if (p.Attending_Provider != "" && !attending.Contains(p.Attending_Provider))
                    attending.Add(p.Attending_Provider);
            }
            foreach (string code in attending)
            {
                ProviderInfo info = new ProviderInfo();
                // info is printed only when GetProviderInfo returns true; a code it cannot resolve
                // is skipped without output.
                if (pdem.GetProviderInfo(code, ref info))
                    Console.WriteLine($"Attending provider {info.ResourceCode}: {info.ResourceLastName}, {info.ResourceFirstName} {info.ResourceCredentials}, " +
                        $"{info.Address1}, {info.City} {info.State} {info.ZipCode}, office {info.WorkPhone}, {info.Email}");
            }
            return 0;
        }
    }
}
