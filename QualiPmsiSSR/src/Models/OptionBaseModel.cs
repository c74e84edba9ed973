/*
 * Records which GMT tariff table the data uses: "GMT_DAF" when public, "GMT_OQN" otherwise. Save
 * always stores the choice in the Option table. When the table changes, it switches dao.TableGMT
 * and recomputes each stay's GMT and tariff.
 */
namespace QualiPmsiSSR.Models
{
    public class OptionBaseModel
    {
        public bool IsPublic;
        private DataAccess dao;

        public OptionBaseModel(DataAccess dao)
        {
            this.dao = dao;
            this.IsPublic = dao.TableGMT == "GMT_DAF";
        }

        public void Save(bool isPublic)
        {
            var tableGmt = isPublic ? "GMT_DAF" : "GMT_OQN";
            // The option row is written even when the table does not change.
            this.dao.Execute("update Option set Valeur=? where Cle=?", tableGmt, "Tarif");
            if (this.dao.TableGMT == tableGmt)
            {
                return;
            }
            this.dao.TableGMT = tableGmt;
            // Each séjour's GMT and tariff are computed again from the new table, as the import
            // computes them.
            var séjours = new System.Collections.Generic.List<object[]>();
            var r = this.dao.ExecuteReader("select FINESS,Numero,GME,(select sum(NbJourPresent) from RHS where RHS.FINESS=Sejour.FINESS and RHS.NumSejour=Sejour.Numero) from Sejour");
            while (r.Read())
            {
                // Every stay is read into memory first, so the updates below run only after the
                // reader loop has ended.
                séjours.Add(new object[] { r[0], r[1], r.GetString(2), System.Convert.ToInt32(r[3]) });
            }
            foreach (var séjour in séjours)
            {
                var gmt = SejourModel.GetInfosGMT(this.dao, (string)séjour[2]);
                this.dao.Execute("update Sejour set GMT=?,Tarif=? where FINESS=? and Numero=?", gmt.Code, ImportModel.tarif(gmt, (int)séjour[3]), séjour[0], séjour[1]);
            }
        }
    }
}
